/*
 * Keeps ProjectData in step with stored project settings by handling ProjectSettingsChagned, which
 * is subscribed in the constructor and removed in the finalizer. Each event reads audience
 * heights, environment settings and mapping options and replaces ProjectData. Then, depending on
 * the event's page type, it either fires the SPL initiate and changed events or clears cached 2D
 * and 3D SPL. Any exception in this chain is logged and not rethrown.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using PredictionDTO.Settings;
using PredictionSnapshots.Interfaces;
using System;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisDataAccess.Interfaces.AppData;

namespace PredictionSnapshots;

public class ProjectSettingsSnapshot : IProjectSettingsSnapshot
{
    private readonly IPredictionEvents _predictionEvents;
    private readonly IProjectSettingsDataAccess _projectSettingsData;
    private readonly ILoudspeakersDataAccess _loudspeakersDataAccess;
    private readonly IAppSettingsDataAccess _appSettingsData;
    private readonly ISplPersistencyHandler _splPersistencyHandler;

    public ProjectSettingsACE ProjectData { get; set; }

    public ProjectSettingsSnapshot(IPredictionEvents predictionEvents, ILoudspeakersDataAccess loudspeakersDataAccess, IAppSettingsDataAccess appSettingsData,
                                    ISplPersistencyHandler splPersistencyHandler, IProjectSettingsDataAccess projectSettingsData)
    {
        _predictionEvents = predictionEvents;
        _loudspeakersDataAccess = loudspeakersDataAccess;
        _appSettingsData = appSettingsData;
        _splPersistencyHandler = splPersistencyHandler;
        _projectSettingsData = projectSettingsData;

        // Nothing is loaded until the first event arrives, so ProjectData stays null until then.
        _predictionEvents.ProjectSettingsChagned += OnProjectSettingsChagned;
    }

    private void OnProjectSettingsChagned(object sender, EventArgs e)
    {
        try
        {
            ProjectSettingsDTO projectSettingsDTODb = _projectSettingsData.GetProjectSettings();
            var audienceHeights = projectSettingsDTODb.AudienceHeights.AudienceHeights;
            var environmentSettings = projectSettingsDTODb.EnvironmentSettings.EnvironmentSettings;
            var mappingOptions = _appSettingsData.GetMappingOptions();

            // A new object is assigned instead of changing the old one, so anyone holding the
            // previous ProjectData reference keeps the old values.
            ProjectData = new ProjectSettingsACE
            {
                AudienceHeights = audienceHeights,
                EnvironmentSettings = environmentSettings,
                MappingOptions = mappingOptions
            };
            // Runs after ProjectData is replaced, so ProjectData already holds the new settings
            // when the SPL events fire.
            PostProcessingProjectSettings(e);
        }
        catch(Exception ex)
        {
            PredictionLogger.Error(ex, "Exception in " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
        }
    }

    private void PostProcessingProjectSettings(EventArgs e)
    {
        // If e is not a ProjectSettingsEventArgs, projectSettings is null and the next line
        // throws, and the handler's catch logs it.
        ProjectSettingsEventArgs projectSettings = e as ProjectSettingsEventArgs;

        // A null or empty page type skips all SPL handling; the system group ids are fetched only
        // when a page type is given.
        if (!String.IsNullOrEmpty(projectSettings.PageType))
        {
            var systemGroupArrayIds = _loudspeakersDataAccess.GetAllSystemGroupArrayIds();

            // Page type "2" fires both events with the same id list, the initiate event first. Any
            // other non-empty value clears 3D SPL before 2D SPL.
            if (projectSettings.PageType.Equals("2"))
            {
                _predictionEvents.FireInitiateSPLEvent(this, new InitiateSPLEventArgs
                {
                    SystemGroupArrayIds = systemGroupArrayIds,
                });

                _predictionEvents.FireSPLChangedEvent(this, new SPLEventArgs
                {
                    SystemGroupArrayIds = systemGroupArrayIds,
                    Acoustic2DData = PredictionDTO.AcousticsDTO.Acoustic2DData.CombinedSPLAndMaxPressure
                });
            }
            else
            {
                _splPersistencyHandler.Set3dSplPersistenceFlagsAndSendClear3dSplToFE();
                _splPersistencyHandler.Clear2dSplCacheAndSendClear2dSplToFE();
            }
        }
    }

    ~ProjectSettingsSnapshot()
    {
        _predictionEvents.ProjectSettingsChagned -= OnProjectSettingsChagned;
    }
}
