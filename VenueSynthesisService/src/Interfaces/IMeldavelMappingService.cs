using PredictionDTO.AcousticsDTO;

namespace VenueSynthesisService.Interfaces;

/// <summary>
/// Represents the MELDAVEL Mapping service interface.
/// </summary>
public interface IMeldavelMappingService
{
    /// <summary>
    /// Retrieves the MELDAVEL mapping settings.
    /// </summary>
    /// <returns>The MELDAVEL mapping settings.</returns>
    SPLSettingsDTO GetMeldavelMappingSettings();

    /// <summary>
    /// Sets the MELDAVEL mapping settings.
    /// </summary>
    /// <param name="directSPLSettingsDTO">The MELDAVEL mapping settings to set.</param>
    void SetMeldavelMappingSettings(SPLSettingsDTO directSPLSettingsDTO);

    /// <summary>
    /// Set hardware interface mapping planes.
    /// </summary>
    /// <param name="body"></param>
    void SetMapPlanes(string body);

    /// <summary>
    /// Retrieves the value indicating whether auto-calculation is enabled.
    /// </summary>
    /// <returns>True if auto-calculation is enabled, false otherwise.</returns>
    bool GetAutoCalculate();

    /// <summary>
    /// Retrieves the mapping planes.
    /// </summary>
    /// <returns>The planes SPL options.</returns>
    PlanesSPLOptionsDTO GetMapPlanes();

    /// <summary>
    /// To calculate the MELDAVEL Delay.
    /// </summary>
    /// <param name="coverageAngle">Coverage angle of selected MELDAVEL arrays.</param>
    /// <returns>success or error message.</returns>
    string CalculateDelay(int coverageAngle);

    /// <summary>
    /// Resets a digital steerable array delay.
    /// </summary>
    /// <param name="coverageAngle">coverage angle of selected MELDAVEL arrays.</param>
    /// <returns>success or error message</returns>
    string ResetDelay(int coverageAngle);

    /// <summary>
    /// To get the coverage angle of a system group by its ID.
    /// </summary>
    /// <param name="meldavelSystemGroupId">The ID of the MELDAVEL system group.</param>
    /// <returns>coverage angle</returns>
    int GetCoverageAngle(string meldavelSystemGroupId);

    /// <summary>
    /// To get the name of a system group by its ID.
    /// </summary>
    /// <param name="systemGroupId">The ID of the MELDAVEL system group.</param>
    /// <returns>system group name</returns>
    string GetSystemGroupNameFromId(string systemGroupId);

    /// <summary>
    /// To reset delay and get all array IDs within a system group.
    /// </summary>
    /// <param name="systemGroupId">The ID of the MELDAVEL system group.</param>
    /// <returns>A list of array IDs</returns>
    List<string> ResetDelayAndGetAllArrayIds(string systemGroupId);

    /// <summary>
    /// To set the cleared status of MELDAVEL 2D mapping.
    /// </summary>
    /// <param name="value">cleared status</param>
    void SetIsMeldavel2dMappingCleared(bool value);

    /// <summary>
    /// Gets the value indicating whether a MELDAVEL system group is selected.
    /// </summary>
    /// <returns>True if a MELDAVEL system group is selected; otherwise, false.</returns>
    bool GetIsMeldavelSelected();

    /// <summary>
    /// Sets the value indicating whether a MELDAVEL system group is selected.
    /// </summary>
    /// <param name="value">True if a MELDAVEL system group is selected; otherwise, false.</param>
    void SetIsMeldavelSelected(bool value);
}
