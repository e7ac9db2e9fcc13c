using PredictionDTO.ArrayTemplate;

namespace VenueSynthesisService.Interfaces;

/// <summary>
/// Represents a service for MELDAVEL properties.
/// </summary>
public interface IMeldavelPropertiesService
{
    /// <summary>
    /// Retrieves the cabinets data for the specified system group ID.
    /// </summary>
    /// <param name="systemGroupId">The ID of the system group.</param>
    /// <returns>A list of MELDAVEL Properties Model.</returns>
    List<MeldavelPropertiesModel> GetCabinetsData(string systemGroupId);

    /// <summary>
    /// Adds delay and gain properties for a MELDAVEL system group.
    /// </summary>
    /// <param name="systemGroupArrayIds">The list of system group IDs.</param>
    /// <param name="properties">The dictionary of properties.</param>
    void AddDelayAndGainPropertiesForMeldavel(List<string> systemGroupArrayIds, Dictionary<string, object> properties);
}
