using PredictionDTO.Settings;

namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines the contract for managing application Settings
    /// </summary>
    public interface IAppSettingsHandler
    {
        /// <summary>
        /// Specifies if App was opened by opening a local ABS file manually
        /// </summary>
        bool IsFileOpenMode { get; }

        /// <summary>
        /// Specifies if the app is currently being reloaded
        /// </summary>
        bool IsAppReloading { get; }

        /// <summary>
        /// Retrieves the current unit settings from the UnitSettingsHandler
        /// </summary>
        /// <returns>Unit settings</returns>
        UnitsDTO GetUnitSettings();

        /// <summary>
        /// Resets the unit settings to their default values via the UnitSettingsHandler
        /// </summary>
        void ResetUnitSettings();

        /// <summary>
        /// Sets the unit settings by calling the handler's method
        /// </summary>
        /// <param name="body">Unit settings as a string</param>
        void SetUnitSettings(string body);

        /// <summary>
        /// Checks if unit conversion is required
        /// </summary>
        /// <returns>True if conversion is required, otherwise false</returns>
        bool UnitConversionRequired();

        /// <summary>
        /// Retrieves the mapping options
        /// </summary>
        MappingOptionsNew GetMappingOptions();

        /// <summary>
        /// Sets the mapping options
        /// </summary>
        void SetMappingOptions(string body);

        /// <summary>
        /// Resets the mapping options
        /// </summary>
        void ResetMappingOptions();

        /// <summary>
        /// Retrieves the properties product tour setting
        /// </summary>
        bool GetProductTourSettings();

        /// <summary>
        /// Sets the properties of product tour
        /// </summary>
        void SetProductTourSettings(string body);

        /// <summary>
        /// Resets the properties of product tour
        /// </summary>
        void ResetProductTourSettings();

        /// <summary>
        /// Gets the tour points file
        /// </summary>
        Task<string> GetTourPointsFile();

        /// <summary>
        /// Sets the property single section
        /// </summary>
        /// <param name="singleSectionKey">The specific method identifier, Ex: audienceplanes, gridlines etc</param>
        void SetPropertySingleSection(string singleSectionKey, bool value);

        /// <summary>
        /// Gets the property single section
        /// </summary>
        Dictionary<string, bool> GetPropertySingleSection();

        /// <summary>
        /// Gets the selected unit
        /// </summary>
        string GetSelectedUnit();

        /// <summary>
        /// Gets the plane orientation settings
        /// </summary>
        bool GetPlaneOrientationSettings();

        /// <summary>
        /// Sets the plane orientation settings
        /// </summary>
        void SetPlaneOrientationSettings(string body);

        /// <summary>
        /// Resets the plane orientation settings
        /// </summary>
        void ResetPlaneOrientationSettings();

        /// <summary>
        /// Sets the theme settings.
        /// </summary>
        void SetThemeSettings(string body);

        /// <summary>
        /// Gets the theme snapshot.
        /// </summary>
        void GetThemeSnapshot();

        /// <summary>
        /// Sets the FE SignalR registration status.
        /// </summary>
        /// <param name="value">The registration status.</param>
        void IsFESignalRRegistered(bool value);

        /// <summary>
        /// Toggles the dev mode setting.
        /// </summary>
        void DevModeToggle();

        /// <summary>
        /// Gets the visibility of Z bottom for arrays.
        /// </summary>
        /// <returns>True if Z bottom is visible, otherwise false.</returns>
        bool GetShowZBottomForArrays();

        /// <summary>
        /// Sets the visibility of Z bottom for arrays.
        /// </summary>
        /// <param name="body">The visibility setting.</param>
        void SetShowZBottomForArrays(string body);

        /// <summary>
        /// Resets the use Z bottom settings.
        /// </summary>
        void ResetUseZBottomSettings();

        /// <summary>
        /// Determines whether to show the project name in the title.
        /// </summary>
        /// <returns>True to show the project name; otherwise, false.</returns>
        bool GetShowProjectNameInTitle();

        /// <summary>
        /// Sets whether to show the project name in the title.
        /// </summary>
        /// <param name="body">True to show the project name; otherwise, false.</param>
        void SetShowProjectNameInTitle(string body);

        /// <summary>
        /// Determines whether to bypass the dashboard on startup.
        /// </summary>
        /// <returns>True to bypass the dashboard on startup; otherwise, false.</returns>
        bool GetBypassDashboardOnStartup();

        /// <summary>
        /// Sets whether to bypass the dashboard on startup.
        /// </summary>
        /// <param name="body">True to bypass the dashboard on startup; otherwise, false.</param>
        void SetBypassDashboardOnStartup(string body);

        /// <summary>
        /// Reset whether to bypass the dashboard on startup.
        /// </summary>
        void ResetBypassDashboardOnStartup();
    }
}
