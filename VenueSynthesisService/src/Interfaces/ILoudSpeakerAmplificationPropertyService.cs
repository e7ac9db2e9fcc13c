namespace VenueSynthesisService.Interfaces;

/// <summary>
/// Processes the loudspeaker group's presets, circuit grouping and amplification mode properties.
/// </summary>
public interface ILoudSpeakerAmplificationPropertyService : ILoudSpeakerGroupPropertyProcessor
{
}
