using PredictionDTO.AcousticsDTO;

namespace VenueSynthesisService.Interfaces;

/// <summary>
/// Represents the interface for managing direct Sound Pressure Level (SPL) settings.
/// </summary>
public interface IDirectSPLService
{
    /// <summary>
    /// Retrieves the map planes based on the provided plane type mapping.
    /// </summary>
    /// <returns>PlanesSPLOptions</returns>
    PlanesSPLOptionsDTO GetMapPlanes();

    /// <summary>
    /// Sets the map planes based on the specified string representation of the planes.
    /// </summary>
    /// <param name="body">The string representation of the planes.</param>
    void SetMapPlanes(string body);

    /// <summary>
    /// Retrieves the direct Sound Pressure Level (SPL) settings.
    /// </summary>
    /// <returns>The direct SPL settings.</returns>
    SPLSettingsDTO GetDirectSPLSettings();

    /// <summary>
    /// Sets the direct Sound Pressure Level (SPL) settings.
    /// </summary>
    /// <param name="directSPLSettingsDTO">The direct SPL settings to be set.</param>
    void SetDirectSPLSettings(SPLSettingsDTO directSPLSettingsDTO);

    /// <summary>
    /// Retrieves the value indicating whether auto-calculation is enabled.
    /// </summary>
    /// <returns><c>true</c> if auto-calculation is enabled; otherwise, <c>false</c>.</returns>
    bool GetAutoCalculate();

    /// <summary>
    /// Resets the direct SPL settings to their default values.
    /// </summary>
    void ResetDirectSPLSettings();

    /// <summary>
    /// Sets the property that tells the direct SPL mapping is cleared.
    /// </summary>
    /// <param name="value"></param>
    void SetIsDirectSplCleared(bool value);
}
