using PredictionDTO.Projects;
using PredictionDTO.Settings;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// Interface for project settings service
    /// </summary>
    public interface IProjectSettingsService
    {
        #region Audience

        /// <summary>
        /// Set Audience heights
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        bool SetAudienceHeights(AudienceHeightsDTO model);

        /// <summary>
        /// Get AudienceHeights
        /// </summary>
        /// <returns></returns>
        AudienceHeightsDTO GetAudienceHeights();

        /// <summary>
        /// Reset Audience Heights
        /// </summary>
        /// <returns></returns>
        bool ResetAudienceHeights();

        #endregion Audience

        #region Environment
        /// <summary>
        /// Get environment settings
        /// </summary>
        /// <returns></returns>
        EnvironmentSettingsDTO GetEnvironmentSettings();

        /// <summary>
        /// Set environment settings
        /// </summary>
        /// <returns></returns>
        bool SetEnvironmentSettings(string content);

        /// <summary>
        /// Reset Environment Settings
        /// </summary>
        /// <returns></returns>
        bool ResetEnvironmentSettings();

        /// <summary>
        /// Gets project settings
        /// </summary>
        /// <returns></returns>
        ProjectSettingsDTO GetProjectSettings();

        #endregion Environment

        /// <summary>
        /// Project details are saved as a transaction so undo and redo can pick up the change.
        /// </summary>
        void SetProjectDetailsTransaction(ProjectDetailsDto projectDetails);
        ProjectDetailsDto GetProjectDetails();
        /// <summary>
        /// Only the project name changes here, although the parameter is called venueName.
        /// </summary>
        void SetProjectNameTransaction(string venueName);
    }
}
