namespace VenueSynthesisService.Interfaces;

/// <summary>
/// Processes the loudspeaker group's AE series horn orientation and speaker model properties.
/// </summary>
public interface IAESeriesPropertyService : ILoudSpeakerGroupPropertyProcessor
{
}
