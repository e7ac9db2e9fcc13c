/*
 * Coordinates project lifecycle requests from the front end: creating, opening, editing, saving,
 * reloading and quitting, plus recent-project listings and their preview images. Most public entry
 * points move onto a thread-pool task, wrap their payload with a fresh GUID in a
 * RequestQueueDataForVenue, and pass a matching private overload to
 * VenueRequestQueueHandler.ProcessRequest. That overload casts _queueItem back and does the work
 * through the project, settings, acoustics and array services. Each result is pushed back through
 * _solrozoManager as a response DTO tagged with a "prediction.geometry.*" event name. Shared state
 * includes the stored open-file path, the quit flag, and signalling events that other code waits
 * on while acoustics, the active tab and the front end are brought up.
 */
namespace PredictionAPIHandler.Handlers;

using System.Diagnostics;
using System.Reflection;
using System.Text;
using Infrastructure;
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.FEResponse;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Interfaces;
using PredictionDTO.Mechanics;
using PredictionDTO.Projects;
using PredictionDTO.Settings;
using PredictionDTO.Tags;
using PredictionMechanicalConfiguration;
using PredictionSystems;
using Utilities;
using VenueSynthesisService.Interfaces;

/// <summary>
/// One instance holds the handler's own state: the path captured by SetOpenFileModeAndFilePath, the
/// once-only quit flag, and a stopwatch reused across opens. Create and open work both take
/// _lockNewProject, so their calls that clear and rebuild the project transaction never interleave.
/// </summary>
public class ProjectsHandler : IProjectsHandler
{
    /// <summary>
    /// Guards the check-and-set of _isQuitCalled, so concurrent quit requests cannot both shut the
    /// services down.
    /// </summary>
    private object _lockQuit = new object();
    /// <summary>
    /// Held for the whole of create and open work; save, edit and reload work do not take it.
    /// </summary>
    private readonly object _lockNewProject = new object();
    /// <summary>
    /// Restarted at the start of each open and stopped after planes are handled, only when
    /// AppSettingsHelper.RunTimers is set.
    /// </summary>
    private Stopwatch _stopwatch = new Stopwatch();

    private readonly IProjectsService _projectsService;
    private readonly ISolrozoManager _solrozoManager;
    private readonly IUndoRedoHandler _undoRedoHandler;
    private readonly IProjectSettingsService _projectSettingService;
    private readonly IPredictionEvents _predictionEvents;
    private readonly IPlanesHandler _planesHandler;
    private readonly INewArrayLoaderService _newArrayLoaderService;
    private readonly IArraySystemsService _arraySystemsService;
    private readonly IAcousticStateHandler _acousticStateHandler;
    private readonly IMechanicsHandler _mechanicsHandler;
    private readonly IMechanical _mechanical;

    /// <summary>
    /// Set by the first QuitApplicationRequest and never cleared, so later quit requests on this
    /// instance do nothing.
    /// </summary>
    private bool _isQuitCalled;

    private readonly ISignallingEvents _signallingEvents;
    private readonly ISpecialObjectHandler _specialObjectHandler;
    private readonly IAcousticOperationsService _acousticOperationsService;
    private readonly IAppSettingsService _appSettingsService;
    private readonly IAceCommunicator _aceCommunicator;
    private readonly IGeometryService _geometryService;
    private readonly ISplPersistencyHandler _splPersistencyHandler;
    private readonly ISPLService _splService;
    private readonly IAppSettingsHandler _appSettingsHandler;
    private readonly IDelayOptimizerHandler _delayOptimizerHandler;
    /// <summary>
    /// File path captured by SetOpenFileModeAndFilePath and read by the next OpenProjectRequest
    /// while file-open mode is on.
    /// </summary>
    private string _projectFilePath;
    private const string REVERSEORDERARRAYS_OLDPROJECTMESSAGE = "You have opened an old project. To support backward compatibility all system groups method have been changed to manual.";
    private const string PICKPOINT_OLDPROJECTMESSAGE = "Venue Synthesis version 1.5 introduces a new feature that automatically determines the optimal shackle position on the Array Frame for single-point applications. </br> This update may affect the vertical angles of arrays in this file. Please review and verify all vertical angles.";
    private const string FORWARDVERSION_MESSAGE = "Please update Venue Synthesis to the latest version in order to open this file.";
    private const string OpenProjectFailed = "Open project failed. ";
    /// <summary>
    /// Passed as the timeout for the pick-point notice; the other notices in this class pass no
    /// timeout.
    /// </summary>
    private const int INFINITE_TIMEOUT = 999999999;
    private const string SaveProjectLoaderPrimaryText = "Saving File";
    private const string SaveProjectLoaderSubText = "Please Wait!";

    /// <summary>
    /// Stores the injected services and subscribes to venue, acoustics and save-progress events. As
    /// a result, venue and acoustic changes update the front end's save option, and save progress
    /// is forwarded as loader progress.
    /// </summary>
    public ProjectsHandler(IProjectsService projectsService,
                           ISolrozoManager solrozoManager,
                           IUndoRedoHandler undoRedoHandler,
                           IProjectSettingsService projectSettingService,
                           IPredictionEvents predictionEvents,
                           IMechanical mechanical,
                           IAcousticStateHandler acousticStateHandler,
                           IMechanicsHandler mechanicsHandler,
                           IPlanesHandler planesHandler,
                           INewArrayLoaderService newArrayLoaderService,
                           IArraySystemsService arraySystemsService,
                           ISignallingEvents signallingEvents,
                           ISpecialObjectHandler specialObjectHandler,
                           IAcousticOperationsService acousticOperationsService,
                           IAppSettingsService appSettingsService,
                           IAceCommunicator aceCommunicator,
                           IGeometryService geometryService,
                           ISplPersistencyHandler splPersistencyHandler,
                           ISPLService splService,
                           IAppSettingsHandler appSettingsHandler,
                           IDelayOptimizerHandler delayOptimizerHandler)
    {
        _projectsService = projectsService;
        _solrozoManager = solrozoManager;
        _undoRedoHandler = undoRedoHandler;
        _projectSettingService = projectSettingService;
        _predictionEvents = predictionEvents;
        _mechanical = mechanical;
        _acousticStateHandler = acousticStateHandler;
        _mechanicsHandler = mechanicsHandler;
        _planesHandler = planesHandler;
        _aceCommunicator = aceCommunicator;
        _newArrayLoaderService = newArrayLoaderService;
        _arraySystemsService = arraySystemsService;
        _predictionEvents.VenueChanged += OnProjectModified;
        _predictionEvents.AcousticsDataChanged += OnProjectModified;
        _predictionEvents.FileSaveProgressChanged += OnSaveProgressChanged;
        _signallingEvents = signallingEvents;
        _specialObjectHandler = specialObjectHandler;
        _acousticOperationsService = acousticOperationsService;
        _appSettingsService = appSettingsService;
        _geometryService = geometryService;
        _splPersistencyHandler = splPersistencyHandler;
        _splService = splService;
        _appSettingsHandler = appSettingsHandler;
        _delayOptimizerHandler = delayOptimizerHandler;
    }

    /// <summary>
    /// Unsubscribes the two modification handlers when the instance is finalised.
    /// </summary>
    ~ProjectsHandler()
    {
        _predictionEvents.VenueChanged -= OnProjectModified;
        _predictionEvents.AcousticsDataChanged -= OnProjectModified;
    }

    /// <summary>
    /// Entry point for a new project. A placeholder object is queued as payload because the work
    /// reads no input, and exceptions raised while queuing are logged, not rethrown.
    /// </summary>
    public async void CreateNewProjectRequest()
    {
        await Task.Run(() =>
        {
            try
            {
                // Called before queueing, as open and reload also do; edit and save skip it.
                RequestQueue.DropAllPreviousRequest();
                string requestId = Guid.NewGuid().ToString();
                RequestQueueDataForVenue requestQueueData = new RequestQueueDataForVenue(new object(), requestId);
                Action<object> requestAction = CreateNewProjectRequest;
                VenueRequestQueueHandler.ProcessRequest(requestId, requestQueueData, requestAction);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        });
    }

    /// <summary>
    /// Queued work for a new project. Under the project lock it clears the open path, returns to
    /// tab "1", and rebuilds the transaction and then the undo/redo base snapshot, so undo cannot
    /// step back past the empty project. The follow-up messages and the loader hide run even if
    /// that block threw, so the front end is not left behind a loader.
    /// </summary>
    private void CreateNewProjectRequest(object data)
    {
        try
        {
            lock (_lockNewProject)
            {
                _solrozoManager.OpenProjectFilePath = string.Empty;
                _solrozoManager.ActiveTabInfo = "1";
                _projectsService.ClearTransaction();
                _projectsService.CreateNewProjectTransaction();
                _projectsService.CreateUndoRedoBaseSnapshot();
            }
        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
        }
        ProcessOnCreateNewRequest();
        SendShowLoaderSignalR(new ShowLoaderData()
        {
            ShowLoader = false
        });
    }

    /// <summary>
    /// Wraps loader state in the showloader event; used both to show the save loader and to hide it
    /// after create and save.
    /// </summary>
    private void SendShowLoaderSignalR(ShowLoaderData showLoaderData)
    {
        ShowLoaderStateDTO showLoaderDTO = new ShowLoaderStateDTO(showLoaderData, "prediction.geometry.showloader", "SUCCESS");
        _solrozoManager.SendMessageAsync(showLoaderDTO);
    }

    /// <summary>
    /// Queues an edit request; unlike create and open, it does not drop earlier requests first.
    /// </summary>
    public async void EditProjectRequest(string content)
    {
        await Task.Run(() =>
        {
            try
            {
                string requestId = Guid.NewGuid().ToString();
                RequestQueueDataForVenue requestQueueData = new RequestQueueDataForVenue(content, requestId);
                Action<object> requestAction = EditProjectRequest;
                VenueRequestQueueHandler.ProcessRequest(requestId, requestQueueData, requestAction);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        });
    }

    /// <summary>
    /// Marks the project as savable in the front end, then pushes a refreshed recent-projects list.
    /// The queued payload is not read.
    /// </summary>
    private void EditProjectRequest(object data)
    {
        try
        {
            _solrozoManager.SendSaveOptionStateToFE(true);
            ProcessOnEditProjectRequest();
        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
        }
    }

    /// <summary>
    /// Synchronous query: fetches projects for the given count and dashboard flag and returns the
    /// recentprojects response as a JSON string to the caller instead of pushing it.
    /// </summary>
    public string GetRecentProjectsRequest(int? count = 0, bool isDashBoard = true)
    {
        ProjectsCollectionDTO projectsCollectionDTO = _projectsService.GetProjects(count, isDashBoard);
        RecentProjectsResponseDTO req = new RecentProjectsResponseDTO(projectsCollectionDTO, "prediction.geometry.recentprojects", "SUCCESS");

        string response = JsonConvert.SerializeObject(req);
        return response;
    }

    /// <summary>
    /// Used when the app is launched by opening a file. It turns on file-open mode and remembers
    /// the path for OpenProjectRequest. If deserialising fails, the mode stays on and the path
    /// keeps its previous value.
    /// </summary>
    public void SetOpenFileModeAndFilePath(string content)
    {
        try
        {
            _appSettingsService.IsFileOpenMode = true;
            OpenProjectDTO openProjectDTO = JsonConvert.DeserializeObject<OpenProjectDTO>(content);
            // Backslashes become forward slashes and doubled slashes collapse, except a leading
            // network share prefix. Example: C:\a\b.x becomes C:/a/b.x. The path is kept until
            // the next OpenProjectRequest.
            string normalizedPath = openProjectDTO.FilePath.Replace(@"\", @"/");
            // Trace for a share path: \\srv\d\f.x becomes //srv/d/f.x, which starts with //. One /
            // is then prepended to the collapsed /srv/d/f.x, giving //srv/d/f.x again.
            _projectFilePath = (normalizedPath.StartsWith(@"//") ? @"/" : string.Empty) + normalizedPath.Replace(@"//", @"/");
        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
        }
    }

    /// <summary>
    /// Chooses where the path comes from. In file-open mode it uses the stored path and tells the
    /// front end to navigate to the venue. Otherwise it reads the path from the JSON content.
    /// </summary>
    public async void OpenProjectRequest(string content)
    {
        await Task.Run(() =>
        {
            try
            {
                RequestQueue.DropAllPreviousRequest();
                OpenProjectDTO openProjectDTO = null;
                if (_appSettingsService.IsFileOpenMode == true)
                {
                    PredictionLogger.Information("Open project with file double click");
                    openProjectDTO = new OpenProjectDTO()
                    {
                        FilePath = _projectFilePath
                    };
                    // Cleared here so only this one open uses the stored path; later opens read
                    // the JSON content.
                    _appSettingsService.IsFileOpenMode = false;
                    NavigateToVenueResponseDTO navDTO = new NavigateToVenueResponseDTO("fileOpen", "prediction.geometry.navigatetovenue", "SUCCESS");
                    _solrozoManager.SendMessageAsync(navDTO);
                }
                else
                {
                    PredictionLogger.Information("Open project with VS");
                    openProjectDTO = JsonConvert.DeserializeObject<OpenProjectDTO>(content);
                }
                string requestId = Guid.NewGuid().ToString();
                RequestQueueDataForVenue requestQueueData = new RequestQueueDataForVenue(openProjectDTO, requestId);
                Action<object> requestAction = OpenProjectRequest;
                VenueRequestQueueHandler.ProcessRequest(requestId, requestQueueData, requestAction);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        });
    }

    /// <summary>
    /// Queued open work. Under the project lock it clears the current transaction and loads the
    /// file. On success it pushes venue, settings, details, planes, acoustics, SPL settings and the
    /// recent entry, with progress at 10 then 20. A newer-version file, or any exception, goes
    /// instead to HandleOpenProjectFailureCleanup, which leaves a fresh empty project.
    /// </summary>
    private void OpenProjectRequest(object data)
    {
        if (AppSettingsHelper.RunTimers)
        {
            _stopwatch.Restart();
        }

        var requestQueueData = (RequestQueueDataForVenue)data;
        var queueItem = (OpenProjectDTO)requestQueueData._queueItem;
        var filePath = queueItem.FilePath;

        // Set before the lock is taken; SaveProjectRequest overwrites this same property and
        // ReloadRequest reads it.
        _solrozoManager.OpenProjectFilePath = filePath;
        try
        {
            lock (_lockNewProject)
            {
                _solrozoManager.SendProgressToFE(10);

                InitOpenProject();

                // The last argument tells the service whether the path is an example project. The
                // outs report whether backward-compatibility changes were applied and whether the
                // file's version is greater.
                var threeJsData = _projectsService.OpenProjectTransaction(filePath, out var projectsDTO, out var saveProjectModel, out var wasModified, out var isVersionGreater, IsExampleProject(filePath));

                // The return inside the lock releases it; nothing after this point runs for such a
                // file.
                if (isVersionGreater)
                {
                    HandleOpenProjectFailureCleanup(filePath, FORWARDVERSION_MESSAGE);
                    return;
                }

                SendMessageToFE(saveProjectModel, projectsDTO);

                _solrozoManager.SendProgressToFE(20);
                // wasModified triggers the notice that system group methods were switched to
                // manual.
                if (wasModified)
                {
                    SendNotificationSignalRToFE(REVERSEORDERARRAYS_OLDPROJECTMESSAGE);
                }

                _planesHandler.HandleOpenProject(threeJsData, saveProjectModel.VenueTreeViewItemsRepository, requestQueueData._itemIdentifier);               
   
                // Elapsed time covers loading and planes handling only; the settings, acoustics
                // and SPL steps below are not included.
                if (AppSettingsHelper.RunTimers)
                {
                    _stopwatch.Stop();
                    PredictionLogger.Information("*** Total time taken by Solrozo to Open the file {0} is {1} ms", filePath, _stopwatch.Elapsed.TotalMilliseconds);
                }

                // Project name and details are set, and the settings-changed event fires, before
                // acoustics start. The save option is sent last, so its value is the one the front
                // end ends up with.
                StoreSettingsInLocal(saveProjectModel, filePath);
                InitiateAcoustics(saveProjectModel);               
                SendSplSettings(saveProjectModel.SPLSettings);
                SendRecentProjectUpdate(filePath);
                _solrozoManager.SendSaveOptionStateToFE(saveProjectModel.WasModifiedByBackwardCompatibility);
            }
        }
        catch (Exception ex)
        {
            // Any exception in the locked block, including one in the post-load steps, triggers
            // the same cleanup, so a partly opened project is discarded.
            HandleOpenProjectFailureCleanup(filePath, OpenProjectFailed);
            PredictionLogger.Error(ex, $"Open project failed. Exception in {MethodBase.GetCurrentMethod()?.Name}");
        }
    }

    /// <summary>
    /// Notices go out with status FAILURE whatever their content; a null timeout is passed through
    /// as is.
    /// </summary>
    private void SendNotificationSignalRToFE(string message, int? timeout = null)
    {
        var responseDTO = new FEResponseDTO("prediction.geometry.notificationmsg", "FAILURE", message, timeout);
        _solrozoManager.SendMessageAsync(responseDTO);
    }

    /// <summary>
    /// Failure path shared by the newer-version and exception cases. It reports the failure, resets
    /// to an empty project, and refreshes paste state and settings. It then sets
    /// InitializeAcousticSignal, so anything waiting on acoustics initialisation is released.
    /// </summary>
    private void HandleOpenProjectFailureCleanup(string filePath, string statusMessage)
    {
        OnFailedOpenProject(filePath, statusMessage);
        SendPasteStateToFE();
        ProjectSettingsDTO projectSettingsDTO = _projectSettingService.GetProjectSettings();
        SendProjectSettingsData(projectSettingsDTO);
        _signallingEvents.InitializeAcousticSignal.Set();
    }

    /// <summary>
    /// InitializeAcousticSignal is reset while acoustics start and set again once system groups and
    /// the export button state are sent. Only then is the acoustic-changed event fired, tagged
    /// "Open Project".
    /// </summary>
    private void InitiateAcoustics(SaveProjectModel saveProjectModel)
    {
        _signallingEvents.InitializeAcousticSignal.Reset();
        _projectsService.InitiateAcoustics(saveProjectModel);
        ShowNotificationIfVAngleIsUpdated(saveProjectModel.Version, saveProjectModel.ArrayFrames);
        SendSystGrpsAndExportPDFButtonState();
        _signallingEvents.InitializeAcousticSignal.Set();
        _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs("Open Project"));
    }

    private void ShowNotificationIfVAngleIsUpdated(Version version, List<ArrayFrameOptionsDTO> arrayFrames)
    {
        if (version < new Version("6.0.0.0"))
        {
            bool isAnyArrayFrameHasMiddleBarOrPickPoint = false;
            foreach (var item in arrayFrames)
            {
                if (item.SuspensionPoints == ArrayFrameSuspensionType.SinglePoint
                    || item.SuspensionPoints == ArrayFrameSuspensionType.PickPoint)
                {
                    isAnyArrayFrameHasMiddleBarOrPickPoint = true;
                    break;
                }
            }
            if (isAnyArrayFrameHasMiddleBarOrPickPoint)
            {
                SendNotificationSignalRToFE(PICKPOINT_OLDPROJECTMESSAGE, INFINITE_TIMEOUT);
            }
        }
    }

    /// <summary>
    /// Resets shared state before loading: tab "1", export PDF disabled, transaction cleared, and
    /// ResetSocMode called.
    /// </summary>
    private void InitOpenProject()
    {
        _solrozoManager.ActiveTabInfo = "1";
        _solrozoManager.SendExportPdfButtonStateToFE(false);
        _projectsService.ClearTransaction();
        _specialObjectHandler.ResetSocMode();
    }

    private void SendSplSettings(SPLSettings splSettings)
    {
        SplSettingsResponseDto splSettingsResponseDto = new SplSettingsResponseDto(splSettings, "prediction.geometry.splsettings", "SUCCESS");
        _solrozoManager.SendMessageAsync(splSettingsResponseDto);
    }

    /// <summary>
    /// Normal saves show the loader and queue the work. A save with isQuit instead shows a
    /// high-priority loader, saves directly, hides the loader and calls QuitApplicationRequest. If
    /// that save fails, only the loader is hidden and the app does not quit.
    /// </summary>
    public async void SaveProjectRequest(string content, bool isQuit)
    {
        await Task.Run(() =>
        {
            try
            {
                // Deserialised before branching, so bad JSON ends in the catch for both paths.
                SaveProjectDTO saveProjectDTO = JsonConvert.DeserializeObject<SaveProjectDTO>(content);

                if (!isQuit)
                {
                    SendShowLoaderSignalR(
                        new ShowLoaderData()
                        {
                            ShowLoader = true,
                            PrimaryText = SaveProjectLoaderPrimaryText,
                            SubText = SaveProjectLoaderSubText
                        }
                    );
                    string requestId = Guid.NewGuid().ToString();
                    RequestQueueDataForVenue requestQueueData = new RequestQueueDataForVenue(saveProjectDTO, requestId);
                    Action<object> requestAction = SaveProjectRequest;
                    VenueRequestQueueHandler.ProcessRequest(requestId, requestQueueData, requestAction);
                }
                else
                {
                    SendShowLoaderSignalR(
                        new ShowLoaderData()
                        {
                            ShowLoader = true,
                            PrimaryText = SaveProjectLoaderPrimaryText,
                            SubText = SaveProjectLoaderSubText,
                            IsHighPriority = true
                        }
                    );
                    // Saved directly on this task, outside the request queue and the project lock;
                    // progress 90 is shown before the loader is hidden.
                    _projectsService.SaveProject(saveProjectDTO, IsExampleProject(saveProjectDTO.FilePath));
                    _solrozoManager.SendProgressToFE(90);
                    SendShowLoaderSignalR(
                        new ShowLoaderData()
                        {
                            ShowLoader = false,
                            IsHighPriority = true
                        }
                    );
                    QuitApplicationRequest();
                }
            }
            catch (Exception ex)
            {
                if (isQuit)
                {
                    SendShowLoaderSignalR(
                        new ShowLoaderData()
                        {
                            ShowLoader = false,
                            IsHighPriority = true
                        }
                    );
                }
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        });
    }

    /// <summary>
    /// Queued save work. It disables the save option up front, aligns the project name with the
    /// venue name when the name follows the file, then saves. The saved path becomes the open path
    /// and the undo/redo base snapshot is reset to the saved state. The loader is hidden on both
    /// success and failure, and the response carries the status string returned by SaveProject.
    /// </summary>
    private void SaveProjectRequest(object data)
    {
        try
        {
            var requestQueueData = (RequestQueueDataForVenue)data;
            var queueItem = (SaveProjectDTO)requestQueueData._queueItem;

            _solrozoManager.SendSaveOptionStateToFE(false);
            ProjectDetailsDto projectDetailsDto = _projectSettingService.GetProjectDetails();
            // May rename projectDetailsDto in place, so the name passed to
            // ProcessOnSaveProjectRequest below is the updated one.
            SendAndUpdateProjectName(queueItem.VenueName, projectDetailsDto);
            var saveStatus = _projectsService.SaveProject(queueItem, IsExampleProject(queueItem.FilePath));
            // The saved path becomes the open path, so a later reload reads this file.
            _solrozoManager.OpenProjectFilePath = queueItem.FilePath;
            _solrozoManager.SendProgressToFE(90);

            ProcessOnSaveProjectRequest(projectDetailsDto.ProjectName, projectDetailsDto.Comments);
            SendShowLoaderSignalR(new ShowLoaderData()
            {
                ShowLoader = false
            });
            SendToSignalR(queueItem, saveStatus);
            SendRecentProjectUpdate(queueItem.FilePath);
        }
        catch (Exception ex)
        {
            SendShowLoaderSignalR(new ShowLoaderData()
            {
                ShowLoader = false
            });
            PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
        }
    }

    /// <summary>
    /// Pass-through used wherever save, open and recent-list code must treat example projects
    /// differently.
    /// </summary>
    private bool IsExampleProject(string filePath)
    {
        return _solrozoManager.IsExampleProject(filePath);
    }

    /// <summary>
    /// Runs only when the project uses the file name as its name and the names differ. Example:
    /// ProjectName "Untitled Project" with venueName "Hall A" becomes "Hall A", is sent to the
    /// front end and is written through the settings transaction. Equal names send nothing.
    /// </summary>
    private void SendAndUpdateProjectName(string venueName, ProjectDetailsDto projectDetails)
    {
        if (projectDetails.UseFileNameAsProjectName && projectDetails.ProjectName != venueName)
        {
            projectDetails.ProjectName = venueName;
            SendProjectDetails(projectDetails);
            _projectSettingService.SetProjectNameTransaction(venueName);
        }
    }

    /// <summary>
    /// Runs the project and manager shutdown at most once per instance. The flag is checked and set
    /// under _lockQuit, so a second request, concurrent or later, does nothing.
    /// </summary>
    public async void QuitApplicationRequest()
    {
        await Task.Run(() =>
        {
            try
            {
                lock (_lockQuit)
                {
                    if (!_isQuitCalled)
                    {
                        PredictionLogger.Information("Inside if (!_isQuitCalled) in ProjectsHandler");
                        _isQuitCalled = true;
                        _projectsService.QuitApplication();
                        _solrozoManager.QuitApplication();
                    }
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        });
    }

    /// <summary>
    /// Resets ActiveTabSignal and GcfSnapshotSignal synchronously before queueing, so code waiting
    /// on ActiveTabSignal blocks until the queued work has switched tabs. The content is a
    /// JSON-encoded string such as "2".
    /// </summary>
    public void SendActiveTabDetailsRequest(string content)
    {
        _signallingEvents.ActiveTabSignal.Reset();
        _signallingEvents.GcfSnapshotSignal.Reset();
        string pageType = JsonConvert.DeserializeObject<string>(content);
        ShowLoaderForAcoustic2d(pageType);
        string requestId = Guid.NewGuid().ToString();
        RequestQueueDataForVenue requestQueueData = new RequestQueueDataForVenue(pageType, requestId);
        Action<object> requestAction = SendActiveTabDetailsRequest;
        VenueRequestQueueHandler.ProcessRequest(requestId, requestQueueData, requestAction);
    }

    /// <summary>
    /// Shows the 2D acoustic loader only when switching to tab "2" while the active mode is "2D"
    /// and the SPL handler reports that 2D must be recalculated. It also records that the loader is
    /// showing.
    /// </summary>
    private void ShowLoaderForAcoustic2d(string pageType)
    {
        if (pageType == "2" && AcousticStateSettings.ActiveMode == "2D" && _splPersistencyHandler.IsRecalculate2dSpl())
        {
            _acousticStateHandler.LoaderShownForAcoustic2d = true;
            Acoustic2dLoaderApiResponseDto showLoaderApi = new Acoustic2dLoaderApiResponseDto(new Acoustic2dLoaderApi()
            {
                ShowLoader = true
            }, "prediction.geometry.acoustic2dloaderapi", "SUCCESS");
            _solrozoManager.SendMessageAsync(showLoaderApi);
        }
    }

    /// <summary>
    /// Keeps the previous tab, sets the new one, then sets ActiveTabSignal before sending undo/redo
    /// details and firing the tab-change event, so waiters resume as soon as the tab values are
    /// updated.
    /// </summary>
    private void SendActiveTabDetailsRequest(object data)
    {
        var requestQueueData = (RequestQueueDataForVenue)data;
        var queueItem = (string)requestQueueData._queueItem;

        _solrozoManager.PreviousActiveTab = _solrozoManager.ActiveTabInfo;
        _solrozoManager.ActiveTabInfo = queueItem;

        _signallingEvents.ActiveTabSignal.Set();

        _undoRedoHandler.SendUndoRedoDetailsToFE(queueItem);

        _predictionEvents.FireActvieTabChagneEvent(this, null);
    }

    /// <summary>
    /// Drives the front end's save option. Changes raised by this handler, or tagged "Open
    /// Project", turn it off; any other venue or acoustic change turns it on.
    /// </summary>
    private void OnProjectModified(object? sender, EventArgs e)
    {
        var eventArgs = e as UserActionEventArgs;
        if (sender == this || eventArgs.UserAction == "Open Project")
        {
            _solrozoManager.SendSaveOptionStateToFE(false);
            return;
        }
        _solrozoManager.SendSaveOptionStateToFE(true);
    }

    /// <summary>
    /// Sends a new project's state in order: settings, save and export disabled, and paste state.
    /// Default details named "Untitled Project" with empty comments follow; these are also stored
    /// through the settings transaction and the manager. SPL settings, the settings-changed event
    /// for the active tab, and tags come last.
    /// </summary>
    private void ProcessOnCreateNewRequest()
    {
        ProjectSettingsDTO projectSettingsDTO = _projectSettingService.GetProjectSettings();
        SendProjectSettingsData(projectSettingsDTO);
        _solrozoManager.SendSaveOptionStateToFE(false);
        _solrozoManager.SendExportPdfButtonStateToFE(false);
        SendPasteStateToFE();
        ProjectDetailsDto projectDetails = _projectsService.GetProjectDetailsOnNewProject("Untitled Project", string.Empty);
        SendProjectDetails(projectDetails);
        _projectSettingService.SetProjectDetailsTransaction(projectDetails);
        SetCurrentProjectDetails(projectDetails.ProjectName, projectDetails.Comments);
        SendSplSettings(_projectsService.GetSplSettings());
        _predictionEvents.FireProjectSettingsChangedEvent(this, new ProjectSettingsEventArgs()
        {
            PageType = _solrozoManager.ActiveTabInfo
        });
        SendTagsToFE();
    }

    private void SendTagsToFE()
    {
        CreateTagOrFolderResponse createTagOrFolderResponse = new CreateTagOrFolderResponse()
        {
            Tags = _geometryService.GetTags()
        };
        TagResponseDto tagResponseDto = new TagResponseDto(createTagOrFolderResponse, "prediction.geometry.createtagorfolder", "SUCCESS");
        _solrozoManager.SendMessageAsync(tagResponseDto);
    }

    private void SendProjectDetails(ProjectDetailsDto projectDetails)
    {
        ProjectDetailsResponseDto projectDetailsResponse = new ProjectDetailsResponseDto(projectDetails, "prediction.geometry.projectdetails", "SUCCESS");
        _solrozoManager.SendMessageAsync(projectDetailsResponse);
    }

    /// <summary>
    /// Sends four paste-state messages: general paste, then array positions, group positions and
    /// cabinet angles.
    /// </summary>
    private void SendPasteStateToFE()
    {
        _solrozoManager.SendMessageAsync(_projectsService.GetPasteStateDisabled());
        _solrozoManager.SendMessageAsync(_acousticOperationsService.DisabledPasteArrayPositionsState());
        _solrozoManager.SendMessageAsync(_acousticOperationsService.DisabledPasteGroupPositionsState());
        _solrozoManager.SendMessageAsync(_acousticOperationsService.DisabledPasteCabinetAnglesState());
    }

    /// <summary>
    /// Uses the same values as GetRecentProjectsRequest's defaults, but pushes the result to the
    /// front end instead of returning it.
    /// </summary>
    private void ProcessOnEditProjectRequest()
    {
        ProjectsCollectionDTO projectsCollectionDTO = _projectsService.GetProjects(0, true);
        _solrozoManager.SendMessageAsync(new RecentProjectsResponseDTO(projectsCollectionDTO, "prediction.geometry.recentprojects", "SUCCESS"));
    }

    /// <summary>
    /// The name defaults to the file name without extension and the comments to Description; saved
    /// ProjectDetails override both. Example: C:/v/Arena.x with no details gives "Arena".
    /// </summary>
    private void StoreSettingsInLocal(SaveProjectModel saveProjectModel, string filePath)
    {
        string fileName = Path.GetFileNameWithoutExtension(filePath);
        string comments = saveProjectModel.Description;
        if (saveProjectModel.ProjectDetails != null)
        {
            comments = saveProjectModel.ProjectDetails.Comments;
            fileName = saveProjectModel.ProjectDetails.ProjectName;
        }

        SetCurrentProjectDetails(fileName, comments);

        _predictionEvents.FireProjectSettingsChangedEvent(this, new ProjectSettingsEventArgs()
        {
            PageType = _solrozoManager.ActiveTabInfo
        });
    }

    /// <summary>
    /// After a save the undo/redo base snapshot is recreated, so the saved state becomes the new
    /// base.
    /// </summary>
    private void ProcessOnSaveProjectRequest(string projectName, string comments)
    {
        _projectsService.CreateUndoRedoBaseSnapshot();
        SetCurrentProjectDetails(projectName, comments);
    }

    /// <summary>
    /// Falls back to the settings service's details when the file has none.
    /// </summary>
    private void SendMessageToFE(SaveProjectModel saveProjectModel, ProjectsDTO projectsDTO)
    {
        SendVenueDetails(projectsDTO);
        SendProjectSettingsData(saveProjectModel.ProjectSettings);
        ProjectDetailsDto projectDetailsDto = saveProjectModel.ProjectDetails ?? _projectSettingService.GetProjectDetails();
        SendProjectDetails(projectDetailsDto);
        SendPasteStateToFE();
    }

    /// <summary>
    /// Lets the project service build the three.js response with the given event and status;
    /// OnFailedOpenProject passes null data and an empty request id.
    /// </summary>
    private void SendToSignalR(ThreeJs threeJSData, string eventName, string status, string statusMessage, string requestId)
    {
        var threeJsDataRespDTO = _projectsService.UpdateGroupsInThreeJs(threeJSData, eventName, status, statusMessage, requestId);
        _solrozoManager.SendMessageAsync(threeJsDataRespDTO);
    }

    /// <summary>
    /// Reports the saved file name, full path, venue name and image, with the status returned by
    /// SaveProject.
    /// </summary>
    private void SendToSignalR(SaveProjectDTO saveProjectDTO, string status)
    {
        var saveProjectResponse = new SaveProjectResponseDTO(
                Path.GetFileName(saveProjectDTO.FilePath),
                saveProjectDTO.FilePath,
                saveProjectDTO.VenueName,
                saveProjectDTO.ImageData,
                "prediction.geometry.saveproject",
                status);

        _solrozoManager.SendMessageAsync(saveProjectResponse);
    }

    /// <summary>
    /// Pushes a one-entry updaterecentproject message with the current ordering. Example projects
    /// are skipped, and an empty path sends an empty list.
    /// </summary>
    private void SendRecentProjectUpdate(string filePath)
    {
        bool isExampleProject = IsExampleProject(filePath);
        if (!isExampleProject)
        {
            List<IProjects> projectList = new List<IProjects>();
            if (!string.IsNullOrEmpty(filePath))
            {
                ProjectsDTO projectsDTO = _projectsService.GetProject(filePath);
                projectList.Add(projectsDTO);
            }

            ProjectsCollectionDTO projectsCollectionDTO = new ProjectsCollectionDTO()
            {
                RecentProjects = projectList,
                OrderBy = _projectsService.GetProjectsOrderBy(),
                SortBy = _projectsService.GetProjectsSortBy()
            };

            RecentProjectsResponseDTO recentProject = new RecentProjectsResponseDTO(projectsCollectionDTO, "prediction.geometry.updaterecentproject", "SUCCESS");

            _solrozoManager.SendMessageAsync(recentProject);
        }
    }

    /// <summary>
    /// Reports FAILURE for openproject with the given message, then clears the transaction. It
    /// removes the path's project entry with the same call RemoveRecentProjectRequest uses, starts
    /// a fresh new-project transaction and calls ResetSocMode.
    /// </summary>
    private void OnFailedOpenProject(string filePath, string statusMessage)
    {
        SendToSignalR(null, "prediction.geometry.openproject", "FAILURE", statusMessage, string.Empty);
        _projectsService.ClearTransaction();
        _projectsService.DeleteProject(filePath);
        _projectsService.CreateNewProjectTransaction();
        _specialObjectHandler.ResetSocMode();
    }

    /// <summary>
    /// A null settings object is still sent, with status FAILURE.
    /// </summary>
    private void SendProjectSettingsData(ProjectSettingsDTO projectSettings)
    {
        string reqStatus = "FAILURE";
        if (projectSettings != null)
        {
            reqStatus = "SUCCESS";
        }

        SettingsResponseDTO settingsResponseDTO = new SettingsResponseDTO(projectSettings, "prediction.geometry.settingsdetails", reqStatus);
        _solrozoManager.SendMessageAsync(settingsResponseDTO);
    }

    /// <summary>
    /// Same pattern: null venue details go out with status FAILURE.
    /// </summary>
    private void SendVenueDetails(ProjectsDTO projectsDTO)
    {
        string reqStatus = "FAILURE";
        if (projectsDTO != null)
        {
            reqStatus = "SUCCESS";
        }

        VenueDetailsDTO venueDetailsDTO = new VenueDetailsDTO(projectsDTO, "prediction.geometry.venuedetails", reqStatus);
        _solrozoManager.SendMessageAsync(venueDetailsDTO);
    }

    private void SetCurrentProjectDetails(string projectName, string projectDescription)
    {
        _solrozoManager.SetCurrentProjectDetails(projectName, projectDescription);
    }

    /// <summary>
    /// Requests system groups with an empty ID list serialised as "[]", then sends the groups
    /// together with the linked list of group IDs.
    /// </summary>
    private void SendSystGrpsAndExportPDFButtonState()
    {
        List<string> systemGrpIdList = new List<string>();
        List<SystemGroupDTO> systemGroupNames = _arraySystemsService.GetSystemGroupsRequest(JsonConvert.SerializeObject(systemGrpIdList));
        LinkedList<string> systemGroupIdList = _arraySystemsService.GetSystemGroupsIdLinkedList();

        SystemGroupResponseDTO systemGroupResponseDTO = new SystemGroupResponseDTO(systemGroupIdList,
                                                                                   systemGroupNames, "prediction.geometry.getsystemgroup", "SUCCESS");
        _solrozoManager.SendMessageAsync(systemGroupResponseDTO);

        // Export PDF is enabled when any system group is not hidden (On). With no groups it stays
        // disabled.
        _solrozoManager.SendExportPdfButtonStateToFE(systemGroupNames.Any(x => x.IsHidden != ButtonState.On));
    }

    /// <summary>
    /// Forwards each save-progress event's Progress value to the front end progress bar.
    /// </summary>
    private void OnSaveProgressChanged(object? sender, EventArgs eventArgs)
    {
        ProgressEventArgs progressEventArgs = eventArgs as ProgressEventArgs;
        _solrozoManager.SendProgressToFE(progressEventArgs.Progress);
    }

    /// <summary>
    /// Sends recent-project preview images in the order the project service returns. With chunking
    /// off, all images are scaled and sent in one message, and the serialised size is logged in
    /// whole megabytes; integer division means anything under 1 MB logs 0. With chunking on, the
    /// first message fills the visible grid and each later message adds one row.
    /// </summary>
    public async void SendProjectsImageData(int screenWidth = 0, int screenHeight = 0)
    {
        var allProjects = _projectsService.GetSortedProjectsImageData();
        
        if (!AppSettingsHelper.SendProjectImageDataInChunks)
        {
            // Send all projects at once
            _projectsService.ScaleAndUpdateProjectImage(allProjects);
            var serializedData = System.Text.Json.JsonSerializer.Serialize(allProjects);
            var byteCount = Encoding.UTF8.GetByteCount(serializedData);
            PredictionLogger.Information($"Recent Projects ImageData size in MB: {byteCount / 1048576}");
            ProjectsImageDataDto projectsImageDataDto = new ProjectsImageDataDto(allProjects, "prediction.geometry.projectsimagedata", "SUCCESS");
            _solrozoManager.SendMessageAsync(projectsImageDataDto);
        }
        else
        {
            // Send in progressive chunks
            // Calculate items per row based on screen width
            int projectsPerRow = CalculateProjectsPerRow(screenWidth);
            int visibleRows = CalculateVisibleRows(screenHeight);
            // Example: 1920 by 1080 gives 9 per row and 5 rows, so the first chunk is 45. Unknown
            // sizes (0) give 5 by 2, a first chunk of 10.
            int firstChunkCount = projectsPerRow * visibleRows; // Dynamic chunk size
            
            PredictionLogger.Information($"[Progressive Loading] Total projects to send: {allProjects.Count}");
            PredictionLogger.Information($"[Progressive Loading] First chunk size: {firstChunkCount} projects, subsequent chunks: {projectsPerRow} projects");
            
            int currentIndex = 0;
            int chunkNumber = 1;
            // Trace with 100 projects at 45 then 9: chunks of 45, six chunks of 9 and a last chunk
            // of 1, eight in all. Take returns fewer items when the list runs out. An empty list
            // sends nothing and logs 0 chunks.
            while (currentIndex < allProjects.Count)
            {
                // Determine chunk size: first chunk = visible rows, subsequent chunks = 1 row
                int chunkSize = (chunkNumber == 1) ? firstChunkCount : projectsPerRow;
                
                // Take next batch of projects
                var chunk = allProjects.Skip(currentIndex).Take(chunkSize).ToList();
                
                // Only scale the current chunk (not all projects at once)
                _projectsService.ScaleAndUpdateProjectImage(chunk);
                
                ProjectsImageDataDto chunkDto = new ProjectsImageDataDto(chunk, "prediction.geometry.projectsimagedata", "SUCCESS");
                
                PredictionLogger.Information($"[Progressive Loading] Sending chunk {chunkNumber} with {chunk.Count} project(s)");
                _solrozoManager.SendMessageAsync(chunkDto);
                
                currentIndex += chunkSize;
                chunkNumber++;
            }
            
            PredictionLogger.Information($"[Progressive Loading] Finished sending all {chunkNumber - 1} chunks");
        }
    }

    /// <summary>
    /// A non-positive width falls back to 5 per row. Example: 1920 gives 1896 usable, and (1896 +
    /// 27) / 207 = 9 by integer division. Very narrow widths still give 1.
    /// </summary>
    private int CalculateProjectsPerRow(int screenWidth)
    {
        if (screenWidth <= 0)
        {
            return 5;
        }

        int availableWidth = screenWidth - 24; // 24px = .5rem * 3

        // Formula: (availableWidth + gap) / (itemWidth + gap)
        int projectsPerRow = (availableWidth + 27) / 207; // 207px = 183px width + 24px gap

        return Math.Max(1, projectsPerRow); // At least 1 project per row
    }

    /// <summary>
    /// A non-positive height falls back to 2 rows. Example: 1080 gives (1080 + 246) / 247 = 5,
    /// counting the partly visible fifth row.
    /// </summary>
    private int CalculateVisibleRows(int screenHeight)
    {
        if (screenHeight <= 0)
        {
            return 2;
        }

        int itemHeight = 247; // total height per row
        
        // Ceiling division so a partially visible row is included
        int visibleRows = (screenHeight + itemHeight - 1) / itemHeight;
        
        return Math.Max(1, visibleRows);
    }

    /// <summary>
    /// Removes the project entry for the given path on a background task; errors are logged.
    /// </summary>
    public async void RemoveRecentProjectRequest(string content)
    {
        await Task.Run(() =>
        {
            try
            {
                OpenProjectDTO openProjectDTO = JsonConvert.DeserializeObject<OpenProjectDTO>(content);
                this._projectsService.DeleteProject(openProjectDTO.FilePath);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        });
    }

    /// <summary>
    /// Stores the recent-list sort and order on a background task.
    /// </summary>
    public async void SetRecentProjectsSortByAndOrderBy(string orderBy, string sortBy)
    {
        await Task.Run(() =>
        {
            this._projectsService.SetRecentProjectsSortByAndOrderBy(orderBy, sortBy);
        });
    }

    /// <summary>
    /// Resets reload-related signals and marks the app as reloading before dropping queued requests
    /// and queueing the reload.
    /// </summary>
    public async void ReloadApplicationRequest(string body)
    {
        await Task.Run(() =>
        {
            try
            {
                ResetEventsForReload();
                RequestQueue.DropAllPreviousRequest();
                string requestId = Guid.NewGuid().ToString();
                ReloadApplicationDTO reloadProject = JsonConvert.DeserializeObject<ReloadApplicationDTO>(body);
                RequestQueueDataForVenue requestQueueData = new RequestQueueDataForVenue(reloadProject, requestId);
                Action<object> requestAction = ReloadRequest;
                VenueRequestQueueHandler.ProcessRequest(requestId, requestQueueData, requestAction);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        });
    }

    /// <summary>
    /// IsFeReady and IsThemeInitialized are reset so the reload waits for fresh signals from the
    /// reloaded front end, not ones left over from before.
    /// </summary>
    private void ResetEventsForReload()
    {
        _appSettingsService.IsAppReloading = true;
        _signallingEvents.IsFeReady.Reset();
        _signallingEvents.IsThemeInitialized.Reset();
    }

    /// <summary>
    /// Queued reload work. With a project open, it waits without limit until FEReadyRequest sets
    /// IsFeReady, then waits up to the theme timeout. It then navigates to the venue and resends
    /// venue, settings, details, paste state, SPL settings, the venue snapshot and system groups,
    /// with progress 40 then 90. It finishes with the save option off and tab "1" undo/redo
    /// details. Without a project, it only clears the reloading flag.
    /// </summary>
    private void ReloadRequest(object data)
    {
        try
        {
            var requestQueueData = (RequestQueueDataForVenue)data;
            var queueItem = (ReloadApplicationDTO)requestQueueData._queueItem;

            if (queueItem.IsProjectOpened == true)
            {
                RequestQueue.ResetDropSignalRFlag();
                _signallingEvents.IsFeReady.WaitOne();
                _appSettingsService.IsAppReloading = false;

                // Wait for SetThemeInitialized to be called before proceeding with theme-dependent operations
                // Timeout after 10 seconds (10000ms) to prevent infinite blocking if SetThemeInitialized is never called
                PredictionLogger.Information($"FEReady is waiting for SetThemeInitialized to be called");
                if (!_signallingEvents.IsThemeInitialized.WaitOne(PredictionConstants.THEME_INITIALIZATION_WAIT_TIME))
                {
                    PredictionLogger.Error($"SetThemeInitialized timed out after {PredictionConstants.THEME_INITIALIZATION_WAIT_TIME}ms in ReloadApplication");
                }

                NavigateToVenueResponseDTO navDTO = new NavigateToVenueResponseDTO("applicationReload", "prediction.geometry.navigatetovenue", "SUCCESS");
                _solrozoManager.SendMessageAsync(navDTO);
                _solrozoManager.SendProgressToFE(40);
                InitReloadApplication();
                string filePath = _solrozoManager.OpenProjectFilePath;
                if (!string.IsNullOrEmpty(filePath))
                {
                    ProjectsDTO projectsDTO = _projectsService.GetProject(filePath);
                    SendVenueDetails(projectsDTO);
                    SendRecentProjectUpdate(filePath);
                }

                ProjectSettingsDTO projectSettingsDTO = _projectSettingService.GetProjectSettings();
                SendProjectSettingsData(projectSettingsDTO);

                _predictionEvents.FireProjectSettingsChangedEvent(this, new ProjectSettingsEventArgs()
                {
                    PageType = "1"
                });

                ProjectDetailsDto projectDetails = _projectSettingService.GetProjectDetails();
                SendProjectDetails(projectDetails);
                SendPasteStateToFE();

                SPLSettings splSettings = _projectsService.GetSplSettings();
                SendSplSettings(splSettings);
                // SPL settings are sent to the front end before the service's SPL settings are
                // reset.
                _splService.ResetSPLSettings();

                _solrozoManager.SendProgressToFE(90);
                _undoRedoHandler.SendVenueSnapshotForReloadApplication();
                // InitializeAcousticSignal is reset around the system-group send, so waiters on
                // acoustics initialisation resume only after groups and the export button state
                // are out.
                _signallingEvents.InitializeAcousticSignal.Reset();
                SendSystGrpsAndExportPDFButtonState();
                _signallingEvents.InitializeAcousticSignal.Set();
                // Calls the handler directly with this as sender, so the save option goes off
                // after the reload.
                OnProjectModified(this, new UserActionEventArgs("Open Project"));
                _undoRedoHandler.SendUndoRedoDetailsToFE("1");
                GlobalErrorTray.UpdateGlobalErrorTray();
            }
            else
            {
                _appSettingsService.IsAppReloading = false;
                PredictionLogger.Information("Application is reloaded in Dashboard");
            }
        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
        }
    }
    /// <summary>
    /// Reload always returns to tab "1" with SPL active mode "3D" and calls ResetSocMode.
    /// </summary>
    private void InitReloadApplication()
    {
        _solrozoManager.ActiveTabInfo = "1";
        _splService.SetActiveModeTransaction("3D");
        _specialObjectHandler.ResetSocMode();
    }

    /// <summary>
    /// Releases the wait on IsFeReady in ReloadRequest; this method does not reset it.
    /// </summary>
    public void FEReadyRequest()
    {
        _signallingEvents.IsFeReady.Set();
    }

    /// <summary>
    /// Only tells the front end to navigate straight to the venue; no project state changes.
    /// </summary>
    public void BypassDashboardToVenueRequest()
    {
        NavigateToVenueResponseDTO navDTO = new NavigateToVenueResponseDTO("bypassDashboardToVenue", "prediction.geometry.navigatetovenue", "SUCCESS");
        _solrozoManager.SendMessageAsync(navDTO);
    }
}
