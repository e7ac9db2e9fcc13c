using Newtonsoft.Json;
using PredictionDTO.AcousticsDTO;
using System.Reflection;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisService.Interfaces;

namespace VenueSynthesisService.AcousticsAndMechanics
{
    /// <summary>
    /// Service class for managing direct SPL (Sound Pressure Level) calculations and settings.
    /// </summary>
    public class DirectSPLService : IDirectSPLService
    {
        private readonly IDirectSPLDataAccess _directSPLSettings;

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectSPLService"/> class.
        /// </summary>
        /// <param name="directSPLSettings">The data access object for direct SPL settings.</param>
        public DirectSPLService(IDirectSPLDataAccess directSPLSettings)
        {
            _directSPLSettings = directSPLSettings;
        }

        /// <summary>
        /// Gets a value indicating whether Direct SPL calculations should be automatically updated.
        /// </summary>
        /// <returns>True if auto-calculation is enabled; otherwise, false.</returns>
        /// <remarks>
        /// This method is responsible for determining whether Direct SPL calculations should be automatically updated
        /// for analysis.
        /// </remarks>
        public bool GetAutoCalculate()
        {
            // Retrieve the setting from the data access object
            return _directSPLSettings.GetAutoCalculate();
        }

        /// <summary>
        /// Retrieves settings related to direct SPL calculations.
        /// </summary>
        /// <returns>An instance of SPLSettingsDTO containing the settings.</returns>
        /// <remarks>
        /// This method is responsible for retrieving settings related to direct SPL calculations.
        /// </remarks>
        public SPLSettingsDTO GetDirectSPLSettings()
        {
            // Retrieve the direct SPL settings from the data access object
            return _directSPLSettings.GetDirectSPLSettings();
        }

        /// <summary>
        /// Sets settings related to direct SPL calculations.
        /// </summary>
        /// <param name="directSPLSettingsDTO">The settings to be applied.</param>
        /// <remarks>
        /// This method allows users to configure settings related to direct SPL calculations.
        /// </remarks>
        public void SetDirectSPLSettings(SPLSettingsDTO directSPLSettingsDTO)
        {
            // Any exception from the data access layer is logged and not rethrown; the caller gets
            // no signal that the save failed.
            try
            {
                // Set the direct SPL settings in the data access object
                _directSPLSettings.SetDirectSPLSettings(directSPLSettingsDTO);
            }
            catch (Exception ex)
            {
                // Log any exceptions that occur
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Resets direct SPL settings.
        /// </summary>
        /// <remarks>
        /// This method resets direct SPL settings to their default values.
        /// </remarks>
        public void ResetDirectSPLSettings()
        {
            // Reset direct SPL settings
            _directSPLSettings.ResetDirectSPLSettings();
        }

        /// <summary>
        /// Retrieves the mapping planes used for SPL calculations.
        /// </summary>
        /// <returns>The settings for SPL calculations on the mapping planes.</returns>
        public PlanesSPLOptionsDTO GetMapPlanes()
        {
            // Retrieve the mapping planes from the data access object
            return _directSPLSettings.GetMapPlanes();
        }

        /// <summary>
        /// Sets the mapping planes used for SPL calculations.
        /// </summary>
        /// <param name="body">The JSON data representing the mapping planes.</param>
        public void SetMapPlanes(string body)
        {
            // Malformed JSON is logged and ignored here. A body of "null" deserializes to null,
            // and the member access that follows throws, which is also caught and logged.
            try
            {
                // Deserialize the JSON data to get the mapping planes
                var planesSplOptions = JsonConvert.DeserializeObject<PlanesSPLOptionsDTO>(body);
                // Set the mapping planes in the data access object
                _directSPLSettings.SetMapPlanes(planesSplOptions.IncludeAudiance, planesSplOptions.IncludeVirtual,
                    planesSplOptions.IncludeArchitecture);
            }
            catch (Exception ex)
            {
                // Log any exceptions that occur
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Sets whether Direct SPL has been cleared.
        /// </summary>
        /// <param name="value">True if Direct SPL has been cleared; otherwise, false.</param>
        public void SetIsDirectSplCleared(bool value)
        {
            // Set whether Direct SPL has been cleared in the data access object
            _directSPLSettings.SetIsDirectSplCleared(value);
        }
    }
}
