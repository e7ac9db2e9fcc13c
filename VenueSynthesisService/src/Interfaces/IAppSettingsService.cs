using PredictionDTO.Settings;
using System.Collections.Generic;
using Infrastructure;
using Utilities;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// IAppSettingsService
    /// </summary>
    public interface IAppSettingsService
    {
        /// <summary>
        /// Get Units settings
        /// </summary>
        /// <returns></returns>
        UnitsDTO GetUnitSettings();

        /// <summary>
        /// Reset Units settings
        /// </summary>
        void ResetUnitSettings();

        /// <summary>
        /// Set Units settings
        /// </summary>
        void SetUnitSettings(UnitsDTO model);

        /// <summary>
        /// Check if unit conversion is required
        /// </summary>
        /// <returns></returns>
        bool UnitConversionRequired();

        /// <summary>
        /// Get the selected unit
        /// </summary>
        /// <returns>
        /// </returns>
        string GetSelectedUnit();

        /// <summary>
        /// Get the measuring unit type
        /// </summary>
        /// <returns>
        /// </returns>
        MeasuringUnitType GetMeasuringUnitType();

        /// <summary>
        /// Get the mapping options
        /// </summary>
        /// <returns>
        /// </returns>
        MappingOptionsNew GetMappingOptions();

        /// <summary>
        /// Set the mapping options
        /// </summary>
        /// <returns>
        /// </returns>
        void SetMappingOptions(MappingOptions mappingOptions);

        /// <summary>
        /// Get the product tour settings
        /// </summary>
        /// <returns>
        /// </returns>
        bool GetProductTourSettings();

        /// <summary>
        /// Set the product tour settings
        /// </summary>
        /// <returns>
        /// </returns>
        void SetProductTourSettings(bool showTour);

        /// <summary>
        /// Gets the tour points file.
        /// </summary>
        /// <returns>The tour points file name.</returns>
        string GetTourPointsFile();

        /// <summary>
        /// Sets the property single section.
        /// </summary>
        /// <param name="activeTab">The active tab.</param>
        /// <param name="isSolo">if set to <c>true</c> [is solo].</param>
        void SetPropertySingleSection(string activeTab, bool isSolo);

        /// <summary>
        /// Gets the property single section.
        /// </summary>
        /// <returns>The single section.</returns>
        Dictionary<string, bool> GetPropertySingleSection();

        /// <summary>
        /// Gets the plane orientation settings
        /// </summary>
        bool GetPlaneOrientationSettings();

        /// <summary>
        /// Sets the plane orientation.
        /// </summary>
        /// <param name="planeOrientation"></param>
        void SetPlaneOrientationSettings(bool planeOrientation);

        /// <summary>
        /// Set the user selected display theme
        /// </summary>
        void SetDisplayTheme(Theme displayTheme);

        /// <summary>
        /// Gets the Show Z Bottom settings
        /// </summary>
        bool GetShowZBottomForArrays();

        /// <summary>
        /// Sets Show Z Bottom settings
        /// </summary>
        void SetShowZBottomForArrays(bool showZBottom);
        
        /// <summary>
        /// Gets the Show Project Name In Title settings
        /// </summary>
        bool GetShowProjectNameInTitle();

        /// <summary>
        /// Sets Show Project Name In Title settings
        /// </summary>
        void SetShowProjectNameInTitle(bool show);

        /// <summary>
        /// Gets the Bypass Dashboard settings
        /// </summary>
        bool GetBypassDashboardOnStartup();

        /// <summary>
        /// Sets Bypass Dashboard settings
        /// </summary>
        void SetBypassDashboardOnStartup(bool bypassDashboard);

        /// <summary>
        /// Returns true if any file is opened 
        /// </summary>
        bool IsFileOpenMode { get; set; }

        /// <summary>
        /// Returns true if application is in reload state.
        /// </summary>
        bool IsAppReloading { get; set; }
    }
}
