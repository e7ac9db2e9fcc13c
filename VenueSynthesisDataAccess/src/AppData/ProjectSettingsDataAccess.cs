/*
 * Keeps per-project settings on a shared venue data object: audience sitting and standing heights,
 * environment values, and project details. The constructor replaces what the venue data held with
 * new objects and fills both the current values and a separate DefaultValues object with defaults,
 * so constructing it resets those settings. Setters write fields of the stored objects in place,
 * and getters return what the venue data holds. The resets go back through the setters with the
 * default numbers.
 */
using System;
using System.Reflection;

using PredictionDTO.Projects;
using PredictionDTO.Settings;

using VenueSynthesisData;
using VenueSynthesisDataAccess.Interfaces.AppData;

using Utilities;

namespace VenueSynthesisDataAccess.AppData
{
    public class ProjectSettingsDataAccess : IProjectSettingsDataAccess
    {
        private readonly IVenueData _venueData = null;
        
        /// <summary>
        /// These names are the keys getCurrentEnvironmentSetting accepts. Any other name yields an
        /// empty string.
        /// </summary>
        public const string HUMIDITY = "Humidity";
        public const string TEMPERATURE = "Temperature";
        public const string AIRABSORPTION = "AirAbsorption";
        public const string ATMOSPERICPRESSURE = "AtmospericPressure";
        public const string SOUNDSPEED = "SoundSpeed";

        public ProjectSettingsDataAccess(IVenueData venueData)
        {
            _venueData = venueData;
            _venueData.AudienceHeights = new AudienceHeightsDTO();
            // Each call builds a new object, so DefaultValues and the current heights are
            // separate, and later edits to the current heights leave DefaultValues as they were.
            _venueData.AudienceHeights.DefaultValues = GetDefaultAudienceHeights();
            _venueData.AudienceHeights.AudienceHeights = GetDefaultAudienceHeights();

            _venueData.EnvironmentSettings = new EnvironmentSettingsDTO();
            _venueData.EnvironmentSettings.DefaultValues = GetDefaultEnvironmentalSettings();
            _venueData.EnvironmentSettings.EnvironmentSettings = GetDefaultEnvironmentalSettings();

            // Project details start empty. SetProjectDetails copies fields into this object, so
            // the object must exist before that call.
            _venueData.ProjectDetails = new ProjectDetailsDto { };
        }

        private AudienceHeights GetDefaultAudienceHeights()
        {
            return new AudienceHeights()
            {
                Sitting = PredictionConstants.DEFAULTSITTINGHEIGHT,
                Standing = PredictionConstants.DEFAULTSTANDINGHEIGHT
            };
        }

        private EnvironmentSettings GetDefaultEnvironmentalSettings()
        {
            // ResetEnvironmentSettings repeats these same numbers separately, so a change here has
            // to be matched there to keep resets consistent with the defaults.
            return new EnvironmentSettings()
            {
                AirAbsorption = 1,
                AtmosphericPressure = 101300,
                Humidity = 50,
                SoundSpeed = 344.54,
                Temperature = 22                
            };
        }

        public AudienceHeightsDTO GetAudienceHeights()
        {
            return _venueData.AudienceHeights;
        }

        /// <summary>
        /// Writes only the current heights, never DefaultValues, and always returns true.
        /// </summary>
        public bool SetAudienceHeights(double sittingHeight, double standingHeight)
        {
            _venueData.AudienceHeights.AudienceHeights.Sitting = sittingHeight;
            _venueData.AudienceHeights.AudienceHeights.Standing = standingHeight;
            return true;
        }

        public bool ResetAudienceHeights()
        {
            // Uses the same constants as the constructor's defaults.
            SetAudienceHeights(PredictionConstants.DEFAULTSITTINGHEIGHT, PredictionConstants.DEFAULTSTANDINGHEIGHT);
            return true;
        }

        public EnvironmentSettingsDTO GetEnvironmentSettings()
        {
            return _venueData.EnvironmentSettings;
        }
        
        /// <summary>
        /// The parameter order is humidity, temperature, air absorption, pressure, sound speed,
        /// which differs from the order of the assignments below, so callers must follow the
        /// signature. Only current values are written, and the method always returns true.
        /// </summary>
        public bool SetEnvironmentSettings(double humidity, double temperature, int airAbsorption, double atmospericPressure, double soundSpeed)
        {
            
            _venueData.EnvironmentSettings.EnvironmentSettings.AirAbsorption = airAbsorption;
            _venueData.EnvironmentSettings.EnvironmentSettings.AtmosphericPressure = atmospericPressure;
            _venueData.EnvironmentSettings.EnvironmentSettings.Humidity = humidity;
            _venueData.EnvironmentSettings.EnvironmentSettings.SoundSpeed = soundSpeed;
            _venueData.EnvironmentSettings.EnvironmentSettings.Temperature = temperature;            
            return true;
        }

        public bool ResetEnvironmentSettings()
        {
            double temperature = 22.0; 
            double humidity = 50.0;
            double atmosphericPressure = 101300.0;
            double soundSpeed = 344.54;
            int airAbsorption = 1;
            return (SetEnvironmentSettings(humidity, temperature, airAbsorption, atmosphericPressure, soundSpeed));
        }

        /// <summary>
        /// Resets heights and then environment values. Project details are left as they are.
        /// </summary>
        public void ResetProjectSettings()
        {
            ResetAudienceHeights();
            ResetEnvironmentSettings();
        }

        /// <summary>
        /// This method will give AudienceHeightsDTO, EnvironmentalSettingsDTO
        /// </summary>
        public ProjectSettingsDTO GetProjectSettings()
        {
            ProjectSettingsDTO projectSettings = null;
            var AudienceHeightsDTO = GetAudienceHeights();            
            var EnvironmentalSettingsDTO = GetEnvironmentSettings();            
            
            projectSettings = new ProjectSettingsDTO
            {
                AudienceHeights = AudienceHeightsDTO,
                EnvironmentSettings = EnvironmentalSettingsDTO
            };

            return projectSettings;
        }

        /// <summary>
        /// This method will update AudienceHeightsDTO, EnvironmentalSettingsDTO
        /// </summary>
        /// <param name="projectSettings"></param>
        public void SetProjectSettings(ProjectSettingsDTO projectSettings)
        {
            // All nested objects are read before anything is written. A null anywhere in the input
            // is therefore caught and logged here with no setting changed, and the exception is
            // not rethrown.
            try
            {
                var AudienceHeightsDTO = projectSettings.AudienceHeights;
                var EnvironmentalSettingsDTO = projectSettings.EnvironmentSettings;

                var azmfDTO = AudienceHeightsDTO.AudienceHeights;

                var envSettings = EnvironmentalSettingsDTO.EnvironmentSettings;

                SetAudienceHeights(azmfDTO.Sitting, azmfDTO.Standing);
                SetEnvironmentSettings(envSettings.Humidity, envSettings.Temperature, envSettings.AirAbsorption, envSettings.AtmosphericPressure, envSettings.SoundSpeed);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }

        }

        /// <summary>
        /// Converts with Convert.ToString, which formats doubles in the current culture, so 344.54
        /// may come out as "344,54". A name not among the constants returns the empty string.
        /// </summary>
        public string getCurrentEnvironmentSetting(string environmentSettingName)
        {
            string _environmentSettingValue = string.Empty;
            switch (environmentSettingName)
            {
                case AIRABSORPTION:
                    _environmentSettingValue = System.Convert.ToString(_venueData.EnvironmentSettings.EnvironmentSettings.AirAbsorption);
                    break;
                case ATMOSPERICPRESSURE:
                    _environmentSettingValue = System.Convert.ToString(_venueData.EnvironmentSettings.EnvironmentSettings.AtmosphericPressure);
                    break;
                case HUMIDITY:
                    _environmentSettingValue = System.Convert.ToString(_venueData.EnvironmentSettings.EnvironmentSettings.Humidity);
                    break;
                case SOUNDSPEED:
                    _environmentSettingValue = System.Convert.ToString(_venueData.EnvironmentSettings.EnvironmentSettings.SoundSpeed);
                    break;
                case TEMPERATURE:
                    _environmentSettingValue = System.Convert.ToString(_venueData.EnvironmentSettings.EnvironmentSettings.Temperature);
                    break;
            }
            return _environmentSettingValue;
        }

        /// <summary>
        /// Copies each field into the stored details object instead of storing the argument, so the
        /// stored reference stays the same. A null argument throws.
        /// </summary>
        public void SetProjectDetails(ProjectDetailsDto projectDetails)
        {
            _venueData.ProjectDetails.Author = projectDetails.Author;
            _venueData.ProjectDetails.Comments = projectDetails.Comments;

            _venueData.ProjectDetails.Date = projectDetails.Date;
            _venueData.ProjectDetails.Location = projectDetails.Location;
            _venueData.ProjectDetails.ProjectName = projectDetails.ProjectName;    
            _venueData.ProjectDetails.SetDateUsingSystemSettings = projectDetails.SetDateUsingSystemSettings;
            _venueData.ProjectDetails.UseFileNameAsProjectName = projectDetails.UseFileNameAsProjectName;
        }

        public ProjectDetailsDto GetProjectDetails()
        {
            return _venueData.ProjectDetails;
        }

        /// <summary>
        /// Changes only the name and leaves the other details as they were.
        /// </summary>
        public void SetProjectName(string venueName)
        {
            _venueData.ProjectDetails.ProjectName = venueName;
        }
    }
}
