namespace VenueSynthesisService.Interfaces;

/// <summary>
/// Service for handling the loudspeaker generic properties.
/// </summary>
public interface ILoudSpeakerGeneralPropertyService : ILoudSpeakerGroupPropertyProcessor
{
    /// <summary>
    /// Deletes multiple arrays at one group.
    /// </summary>
    /// <param name="systemGroupArrayIds">list of system group array ids.</param>
    /// <returns> system Group Array Ids such that property to be set to 0 </returns>
    List<string> DeleteArrays(List<string> systemGroupArrayIds);

    /// <summary>
    /// Function to check if reset solo is required when map planes feature is available.
    /// </summary>
    /// <param name="systemGroupId">SGA id.</param>
    /// <returns>whether to reset solo or not.</returns>
    bool IsResetSoloRequiredOnAddArray(string systemGroupId);
}
