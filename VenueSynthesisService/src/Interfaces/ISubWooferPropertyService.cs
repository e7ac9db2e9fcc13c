namespace VenueSynthesisService.Interfaces;

/// <summary>
/// Processes the loudspeaker group's subwoofer type and mixed subwoofer properties.
/// </summary>
public interface ISubWooferPropertyService : ILoudSpeakerGroupPropertyProcessor
{
}
