/*
 * Applies project-wide settings from JSON through the project settings service: audience heights,
 * environment settings and project details. Each set and reset method first signals the front
 * end's save-option state, then applies the change, then fires a project-settings-changed event
 * carrying the page type and mode, even when nothing changed. When the audience heights change,
 * probes and auto-splay points on the audience planes are shifted by the height differences.
 * Errors in these methods are logged, and they return false.
 */
using Infrastructure.Interfaces;
using Infrastructure;
using Newtonsoft.Json;
using PredictionDTO;
using PredictionDTO.FEResponse;
using PredictionDTO.Projects;
using PredictionDTO.Settings;
using System;
using System.Reflection;
using Utilities;
using VenueSynthesisService.Interfaces;

namespace PredictionAPIHandler.Handlers
{
    public class ProjectSettingsHandler : IProjectSettingsHandler
    {
        private readonly IProjectSettingsService _projectSettingService;
        private readonly ISolrozoManager _solrozoManager;
        private readonly IPredictionEvents _predictionEvents;
        private readonly IProbesService _probesService;
        private readonly IAutoSplayService _autoSplayService;

        public ProjectSettingsHandler
        (
            IProjectSettingsService projectSettingService,
            ISolrozoManager solrozoManager,
            IPredictionEvents predictionEvents,
            IProbesService probesService,
            IAutoSplayService autoSplayService
        )
        {
            _projectSettingService = projectSettingService;
            _solrozoManager = solrozoManager;
            _predictionEvents = predictionEvents;
            _probesService = probesService;
            _autoSplayService = autoSplayService;
        }

        public AudienceHeightsDTO GetAudienceHeightsRequest()
        {
            return _projectSettingService.GetAudienceHeights();
        }

        /// <summary>
        /// Returns true only when the service reports a change. Returns false if nothing changed or
        /// if anything threw, including bad JSON.
        /// </summary>
        public bool SetAudienceHeightsRequest(string content, string pageType, string mode = "3D")
        {
            bool isAudienceHeightChanged = false;
            try
            {
                // The previous heights are read before SetAudienceHeights overwrites them, because
                // the shift offsets are computed from the difference.
                AudienceHeights previousAudienceHeights = GetAudienceHeightsRequest().AudienceHeights;
                AudienceHeightsDTO audienceHeightDTO = JsonConvert.DeserializeObject<AudienceHeightsDTO>(content);
                // The save-option signal goes out before the service decides whether anything
                // changed, so it is sent even for identical values.
                _solrozoManager.SendSaveOptionStateToFE(true);
                isAudienceHeightChanged = _projectSettingService.SetAudienceHeights(audienceHeightDTO);
                if (isAudienceHeightChanged)
                {
                    UpdateProbesAndASPoints(previousAudienceHeights, audienceHeightDTO.AudienceHeights);
                }
                ProjectSettingsEventArgs projectSettingsEventArgs = new()
                {
                    PageType = pageType,
                    Mode = mode
                };
                _predictionEvents.FireProjectSettingsChangedEvent(this, projectSettingsEventArgs);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
            return isAudienceHeightChanged;
        }

        /// <summary>
        /// Shifts probes and auto-splay points by the height changes. For example, sitting height
        /// 1.2 → 1.5 with standing unchanged gives sittingOffset 0.3 and standingOffset 0, and both
        /// services get the same offsets.
        /// </summary>
        private void UpdateProbesAndASPoints(AudienceHeights previousAudienceHeights, AudienceHeights currentAudienceHeights)
        {
            double sittingOffset = currentAudienceHeights.Sitting - previousAudienceHeights.Sitting;
            double standingOffset = currentAudienceHeights.Standing - previousAudienceHeights.Standing;
            _probesService.UpdateProbesOnAudiencePlanes(sittingOffset, standingOffset);
            _autoSplayService.UpdateAutoSplayPointsOnAudiencePlanes(sittingOffset, standingOffset);
        }

        public bool ResetAudienceHeightsRequest(string pageType, string mode = "3D")
        {
            bool isAudienceHeightChanged = false;
            try
            {
                AudienceHeights previousAudienceHeights = GetAudienceHeightsRequest().AudienceHeights;
                _solrozoManager.SendSaveOptionStateToFE(true);
                isAudienceHeightChanged = _projectSettingService.ResetAudienceHeights();
                if (isAudienceHeightChanged)
                {
                    // The offsets are computed against the default height constants rather than
                    // re-read from the service after the reset.
                    UpdateProbesAndASPoints(previousAudienceHeights, new AudienceHeights() { Sitting = PredictionConstants.DEFAULTSITTINGHEIGHT, Standing = PredictionConstants.DEFAULTSTANDINGHEIGHT });
                }
                ProjectSettingsEventArgs projectSettingsEventArgs = new()
                {
                    PageType = pageType,
                    Mode = mode
                };
                _predictionEvents.FireProjectSettingsChangedEvent(this, projectSettingsEventArgs);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }

            return isAudienceHeightChanged;
        }

        public EnvironmentSettingsDTO GetEnvironmentSettingsRequest()
        {
            return _projectSettingService.GetEnvironmentSettings();
        }

        /// <summary>
        /// The raw JSON content is passed straight to the service, which parses it and reports
        /// whether anything changed.
        /// </summary>
        public bool SetEnvironmentSettingsRequest(string content, string pageType, string mode = "3D")
        {
            bool isEnvironmentSettingChanged = false;
            try
            {
                _solrozoManager.SendSaveOptionStateToFE(true);
                isEnvironmentSettingChanged = _projectSettingService.SetEnvironmentSettings(content);
                ProjectSettingsEventArgs projectSettingsEventArgs = new()
                {
                    PageType = pageType,
                    Mode = mode
                };
                _predictionEvents.FireProjectSettingsChangedEvent(this, projectSettingsEventArgs);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }

            return isEnvironmentSettingChanged;
        }

        public bool ResetEnvironmentSettingsRequest(string pageType, string mode = "3D")
        {
            bool isEnvironmentSettingChanged = false;
            try
            {
                _solrozoManager.SendSaveOptionStateToFE(true);
                isEnvironmentSettingChanged = _projectSettingService.ResetEnvironmentSettings();
                ProjectSettingsEventArgs projectSettingsEventArgs = new()
                {
                    PageType = pageType,
                    Mode = mode
                };
                _predictionEvents.FireProjectSettingsChangedEvent(this, projectSettingsEventArgs);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }

            return isEnvironmentSettingChanged;
        }

        /// <summary>
        /// Unlike the other methods, this one has no try/catch, so deserialization or service
        /// errors reach the caller. It stores the details through a transaction, signals the save
        /// option, and then updates the manager's current project name and comments.
        /// </summary>
        public void SetProjectDetails(string body)
        {
            ProjectDetailsDto projectDetailsDto = JsonConvert.DeserializeObject<ProjectDetailsDto>(body);
            _projectSettingService.SetProjectDetailsTransaction(projectDetailsDto);
            _solrozoManager.SendSaveOptionStateToFE(true);

             _solrozoManager.SetCurrentProjectDetails(projectDetailsDto.ProjectName, projectDetailsDto.Comments);
        }
    }
}
