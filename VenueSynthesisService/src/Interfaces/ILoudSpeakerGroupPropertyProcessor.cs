using PredictionDTO.Property;

namespace VenueSynthesisService.Interfaces;

/// <summary>
/// Interface for loudspeaker group property processor.
/// </summary>
public interface ILoudSpeakerGroupPropertyProcessor
{
    /// <summary>
    /// Function to update the properties of loudspeaker
    /// </summary>
    /// <param name="assetId">The array id of the frame.</param>
    /// <param name="property">Key value pair of properties to be updated.</param>
    /// <param name="loudSpeakerPropertyUpdateOutParam">Passes out variables that holds info about the acoustic repetition and data required.</param>
    void UpdateProperty(string assetId, KeyValuePair<string, string> property, out LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam);
}
