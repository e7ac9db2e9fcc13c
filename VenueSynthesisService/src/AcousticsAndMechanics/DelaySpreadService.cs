using PredictionDTO.AcousticsDTO;
using System.Reflection;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisService.Interfaces;

namespace VenueSynthesisService.AcousticsAndMechanics
{
    /// <summary>
    /// Represents a service for handling Delay Spread calculations.
    /// </summary>
    public class DelaySpreadService : IDelaySpreadService
    {
        private readonly IDelaySpreadDataAccess _delaySplSettings;

        /// <summary>
        /// Initializes a new instance of the <see cref="DelaySpreadService"/> class.
        /// </summary>
        /// <param name="delaySplSettings">The data access object for Delay Spread settings.</param>
        public DelaySpreadService(IDelaySpreadDataAccess delaySplSettings)
        {
            _delaySplSettings = delaySplSettings;
        }

        /// <summary>
        /// Gets a value indicating whether Delay Spread calculations should be automatically updated.
        /// </summary>
        /// <returns>True if auto-calculation is enabled; otherwise, false.</returns>
        public bool GetAutoCalculate()
        {
            return _delaySplSettings.GetAutoCalculateForDelaySpread();
        }

        /// <summary>
        /// Retrieves settings related to Delay Spread calculations.
        /// </summary>
        /// <returns>An instance of SPLSettingsDTO containing the settings.</returns>
        public SPLSettingsDTO GetDelaySpreadSettings()
        {
            return _delaySplSettings.GetDelaySpreadSettings();
        }

        /// <summary>
        /// Sets settings related to Delay Spread calculations.
        /// </summary>
        /// <param name="directSPLSettingsDTO">The settings to be applied.</param>
        public void SetDelaySpreadSettings(SPLSettingsDTO directSPLSettingsDTO)
        {
            // Failures are logged and swallowed, so the caller cannot tell whether the settings
            // were saved.
            try
            {
                _delaySplSettings.SetDelaySpreadSettings(directSPLSettingsDTO);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }
    }
}
