/*
 * Declares project settings: audience heights, environment values, general project settings,
 * project details and name, each with set, get or reset members.
 */
using PredictionDTO.Projects;
using PredictionDTO.Settings;

namespace VenueSynthesisDataAccess.Interfaces.AppData
{
    public interface IProjectSettingsDataAccess
    {
        /// <summary>
        /// Setters and resets for heights and environment return a bool.
        /// </summary>
        bool SetAudienceHeights(double sittingHeight, double standingHeight);

        AudienceHeightsDTO GetAudienceHeights();

        bool ResetAudienceHeights();

        EnvironmentSettingsDTO GetEnvironmentSettings();

        /// <summary>
        /// All five environment values are passed together, with air absorption as an int.
        /// </summary>
        bool SetEnvironmentSettings(double humidity, double temperature, int airAbsorption, double atmospericPressure, double soundSpeed);

        bool ResetEnvironmentSettings();

        ProjectSettingsDTO GetProjectSettings();

        void SetProjectSettings(ProjectSettingsDTO projectSettings);

        void ResetProjectSettings();

        /// <summary>
        /// Looks up one environment setting by name and returns it as a string.
        /// </summary>
        string getCurrentEnvironmentSetting(string environmentSettingName);

        void SetProjectDetails(ProjectDetailsDto projectDetails);

        ProjectDetailsDto GetProjectDetails();

        void SetProjectName(string venueName);
    }
}
