/*
 * Serves the project lifecycle endpoints (recent list, create, open, save, edit, quit, reload, tab
 * changes) by passing request bodies or query values to the projects handler and answering with a
 * plain-text acknowledgement. The app-settings handler gates behaviour: file-open mode, reloading
 * and the bypass-dashboard option decide whether the recent list is served and what FEReady
 * triggers. SetThemeInitialized and FEReady cooperate through the shared IsThemeInitialized event.
 * FEReady waits up to FEReadyWaitTimeMs for SetThemeInitialized to set it before opening a project
 * or going straight to the venue. Errors are logged and returned as 200 with a "failed:" message.
 */
using AceProcessor;
using Solrozo;
using Infrastructure;
using Infrastructure.Interfaces;
using Microsoft.AspNetCore.Mvc;
using PredictionDTO;
using System.Reflection;
using Utilities;
using PredictionSystems;

namespace PredictionAPI.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class ProjectsController : Controller
    {
        /// <summary>
        /// Upper bound, in milliseconds, that FEReady blocks its request waiting for the theme
        /// signal. 10000 ms is 10 seconds, after which it logs an error and carries on.
        /// </summary>
        private const int FEReadyWaitTimeMs = 10000;

        private readonly IProjectsHandler _projectsHandler;
        private readonly IAppSettingsHandler _appSettingsHandler;
        /// <summary>
        /// Supplies the IsThemeInitialized wait handle that SetThemeInitialized sets and FEReady
        /// waits on. The two calls arrive as separate requests, so the signal has to live in this
        /// injected object rather than in controller fields.
        /// </summary>
        private readonly ISignallingEvents _signallingEvents;

        public ProjectsController(IProjectsHandler projectsHandler, IAppSettingsHandler appSettingsHandler, ISignallingEvents signallingEvents)
        {
            _projectsHandler = projectsHandler;
            _appSettingsHandler = appSettingsHandler;
            _signallingEvents = signallingEvents;
        }

        /// <summary>
        /// Returns the recent-projects list text from the handler, or an explanatory string in its
        /// place when the list is not wanted. Example: with isDashBoard true, bypass on startup
        /// true and product tour false, the request is ignored; turning the product tour on makes
        /// the list come back. A null count is passed through to the handler unchanged.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public IActionResult GetRecentProjects(int? count = null, bool isImageDataRequired = false, bool isDashBoard = true, 
            int screenWidth = 0, int screenHeight = 0)
        {
            try
            {
                // File-open and reloading modes are checked first and suppress the list regardless
                // of the other flags.
                if (_appSettingsHandler.IsFileOpenMode || _appSettingsHandler.IsAppReloading)
                {
                    return Ok("In FileOpen mode and AppReloading mode, recent project request will be ignored.");
                }

                if (isDashBoard && _appSettingsHandler.GetBypassDashboardOnStartup() && !_appSettingsHandler.GetProductTourSettings())
                {
                    return Ok("In Bypass Dashboard mode, recent project request from FE will be ignored.");
                }
                string projectList = _projectsHandler.GetRecentProjectsRequest(count, isDashBoard);
                // Image data is sent from a background task, so the list is returned without
                // waiting for it. The task is queued even when isImageDataRequired is false, and
                // then does nothing. Exceptions thrown inside the task do not reach this method's
                // catch.
                Task.Run(() =>
                {
                    if (isImageDataRequired)
                    {
                        _projectsHandler.SendProjectsImageData(screenWidth, screenHeight);
                    }
                });
                return Ok(projectList.GetMemoryStream());
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("GetRecentProjects failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Starts a new project through the handler and acknowledges once the call returns.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public IActionResult CreateNewProject()
        {
            try
            {
                _projectsHandler.CreateNewProjectRequest();
                return Ok("Create New Project Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("CreateNewProject failed: " + ex.Message);
            }
        }

        /// <summary>
        /// The quit flag comes from the isQuit header and the project content from the body.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> SaveProject()
        {
            try
            {
                // bool.Parse accepts "true" or "false" in any letter case. A missing header gives
                // null and any other text is rejected; both throw into the catch before the body
                // is read, so nothing is saved.
                bool isQuit = bool.Parse(Request.Headers["isQuit"]);

                using (var reader = new StreamReader(Request.Body))
                {
                    var request = await reader.ReadToEndAsync();
                    _projectsHandler.SaveProjectRequest(request, isQuit);
                }
                return Ok("Save Project Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SaveProject failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Acknowledges only: no handler call is made and the body is not read.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public ActionResult SaveAsProject()
        {
            return Ok("SaveAs Project Request Received");
        }

        /// <summary>
        /// The body text is handed to OpenProjectRequest unchanged; FEReady calls the same method
        /// with null in file-open mode.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> OpenProject()
        {
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    var request = await reader.ReadToEndAsync();
                    _projectsHandler.OpenProjectRequest(request);
                }
                return Ok("Open Project Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("OpenProject failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Passes the body to the handler to set file-open mode and its file path.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> SetOpenFileModeAndFilePath()
        {
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    var request = await reader.ReadToEndAsync();
                    _projectsHandler.SetOpenFileModeAndFilePath(request);
                }
                return Ok("Open File Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("OpenFile failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Sets the IsThemeInitialized event so that a FEReady request waiting on it can continue.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public ActionResult SetThemeInitialized()
        {
            try
            {
                _signallingEvents.IsThemeInitialized.Set();
                return Ok("SetThemeInitialized Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SetThemeInitialized failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the body as the edit request.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> EditProject()
        {
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    var request = await reader.ReadToEndAsync();
                    _projectsHandler.EditProjectRequest(request);
                }
                return Ok("Edit Project Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("EditProject failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Asks the handler to quit; the reply is sent once that call returns.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public ActionResult QuitApplication()
        {
            try
            {
                _projectsHandler.QuitApplicationRequest();
                return Ok("Quit Project Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("QuitApplication failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the body describing the active tab to the handler.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> ActiveTab()
        {
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    var request = await reader.ReadToEndAsync();
                    _projectsHandler.SendActiveTabDetailsRequest(request);
                }
                return Ok("ActiveTab request is received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("ActiveTab failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Picks one start-up path by checking modes in order: file-open first, then reloading,
        /// then bypass dashboard with the product tour off. If none of them holds, it only
        /// acknowledges. The request thread blocks during the waits, for up to FEReadyWaitTimeMs
        /// each time.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public ActionResult FEReady()
        {
            try
            {
                if (_appSettingsHandler.IsFileOpenMode)
                {
                    PredictionLogger.Information("FEReady is waiting for SetThemeInitialized to be called");
                    // WaitOne returns false on timeout. The project is still opened afterwards, so
                    // a missing theme signal delays start by 10 seconds rather than stopping it.
                    bool isThemeInitialized = _signallingEvents.IsThemeInitialized.WaitOne(FEReadyWaitTimeMs);
                    if (!isThemeInitialized)
                    {
                        PredictionLogger.Error($"SetThemeInitialized timed out after {FEReadyWaitTimeMs}ms in FileOpenMode");
                    }
                    PredictionLogger.Information("FEReady is done with waiting for SetThemeInitialized. Calling Open Project");
                    // null is passed in place of a request body.
                    _projectsHandler.OpenProjectRequest(null);
                }
                else if (_appSettingsHandler.IsAppReloading)
                {
                    // No theme wait is made while reloading; the handler's FEReadyRequest takes
                    // over.
                    _projectsHandler.FEReadyRequest();
                }
                else if (!_appSettingsHandler.GetProductTourSettings() && _appSettingsHandler.GetBypassDashboardOnStartup())
                {
                    // Same bounded wait as the file-open branch, here before navigating to the
                    // venue.
                    bool isThemeInitialized = _signallingEvents.IsThemeInitialized.WaitOne(FEReadyWaitTimeMs);
                    if (!isThemeInitialized)
                    {
                        PredictionLogger.Error($"SetThemeInitialized timed out after {FEReadyWaitTimeMs}ms in BypassDashboard");
                    }
                    PredictionLogger.Information("Bypass Dashboard enabled - navigating directly to Venue");
                    _projectsHandler.BypassDashboardToVenueRequest();
                }
                return Ok("FEReady request is received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("FEReady failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the body identifying the recent project to remove.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> RemoveRecentProject()
        {
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    var request = await reader.ReadToEndAsync();
                    _projectsHandler.RemoveRecentProjectRequest(request);
                }
                return Ok("RemoveRecentProject Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("RemoveRecentProject failed: " + ex.Message);
            }
        }

        /// <summary>
        /// orderBy and sortBy are bound from the query string and passed to the handler in that
        /// order.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public ActionResult SetRecentProjectsSortByAndOrderBy(string orderBy, string sortBy)
        {
            try
            {
                _projectsHandler.SetRecentProjectsSortByAndOrderBy(orderBy, sortBy);
                return Ok("SetRecentProjectsSortByAndOrderBy Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SetRecentProjectsSortByAndOrderBy failed: " + ex.Message);
            }
        }

        /// <summary>
        /// The acknowledgement is returned from inside the using block, after the handler call has
        /// completed.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> ReloadApplication()
        {
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    var request = await reader.ReadToEndAsync();
                    _projectsHandler.ReloadApplicationRequest(request);
                    return Ok("ReloadApplication Request Received");
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("ReloadApplication failed: " + ex.Message);
            }
        }
    }
}
