/*
 * Exposes project settings to callers: audience heights, environmental conditions, project details
 * and project name. Every call is delegated to the project settings data access. The
 * audience-height and environment setters and resetters catch and log exceptions instead of
 * rethrowing, while the getters and project-detail methods let exceptions reach the caller.
 */
using System.Reflection;
using Newtonsoft.Json;
using PredictionDTO.FEResponse;
using PredictionDTO.Projects;
using PredictionDTO.Settings;
using VenueSynthesisDataAccess.Interfaces.AppData;
using Utilities;

namespace VenueSynthesisService.Interfaces
{
    public class ProjectSettingService : IProjectSettingsService
    {
        private readonly IProjectSettingsDataAccess _projectSettingsData;

        public ProjectSettingService(IProjectSettingsDataAccess projectSettingsData)
        {
            _projectSettingsData = projectSettingsData;
        }

        public AudienceHeightsDTO GetAudienceHeights()
        {
            var audienceHeights = _projectSettingsData.GetAudienceHeights();
            return audienceHeights;
        }

        /// <summary>
        /// Only the sitting and standing heights are passed on. Any exception, including a null
        /// model or heights object, is logged and swallowed, and true is returned in every case.
        /// </summary>
        public bool SetAudienceHeights(AudienceHeightsDTO model)
        {
            try
            {
                _projectSettingsData.SetAudienceHeights(model.AudienceHeights.Sitting, model.AudienceHeights.Standing);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }

            return true;
        }

        /// <summary>
        /// Returns true whether or not the reset threw; failures appear only in the log.
        /// </summary>
        public bool ResetAudienceHeights()
        {
            try
            {
                _projectSettingsData.ResetAudienceHeights();
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }

            return true;
        }

        public EnvironmentSettingsDTO GetEnvironmentSettings()
        {
            var environmentSettings = _projectSettingsData.GetEnvironmentSettings();
            return environmentSettings;
        }

        /// <summary>
        /// Takes raw JSON; invalid JSON, null content or a missing EnvironmentSettings object
        /// throws inside the try, is logged, and gives false. Otherwise the result is whatever the
        /// data access reports for storing the five values.
        /// </summary>
        public bool SetEnvironmentSettings(string content)
        {
            bool result = false;
            try
            {
                EnvironmentSettingsDTO environmentSettingsDTO = JsonConvert.DeserializeObject<EnvironmentSettingsDTO>(content);
                EnvironmentSettings environmentSettings = environmentSettingsDTO.EnvironmentSettings;
                result = _projectSettingsData.SetEnvironmentSettings(environmentSettings.Humidity, environmentSettings.Temperature, environmentSettings.AirAbsorption, environmentSettings.AtmosphericPressure, environmentSettings.SoundSpeed);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
            return result;
        }

        /// <summary>
        /// False either when the data access reports false or when it throws.
        /// </summary>
        public bool ResetEnvironmentSettings()
        {
            bool result = false;

            try
            {
                result = _projectSettingsData.ResetEnvironmentSettings();
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }

            return result;
        }

        public ProjectSettingsDTO GetProjectSettings()
        {
            var projectSettings = _projectSettingsData.GetProjectSettings();
            return projectSettings;
        }

        public void SetProjectDetailsTransaction(ProjectDetailsDto projectDetails)
        {
            _projectSettingsData.SetProjectDetails(projectDetails);
        }

        public ProjectDetailsDto GetProjectDetails()
        {
            return _projectSettingsData.GetProjectDetails();
        }

        public void SetProjectNameTransaction(string venueName)
        {
            _projectSettingsData.SetProjectName(venueName);
        }
    }
}
