/*
 * Keeps a shared settings object in step with a JSON file on disk, and carries messages to a web
 * front end over SignalR and to a Qt host over a local TCP socket. On construction it loads the
 * JSON file into the injected prediction data, dropping bundled example projects. It also
 * registers progress and failure callbacks with the ACE communicator and prepares a watcher on a
 * theme colors file. Every front-end message built here passes through SendMessageAsync, which
 * waits on shared signalling events and holds back one theme change while the connection is down.
 * OnHostStarted greets the Qt host in the background, and QuitApplication first disposes, which
 * writes the settings back, then asks the Qt host to quit.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using PredictionDTO.FEResponse;
using PredictionDTO.Projects;
using PredictionDTO.Settings;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Utilities;

namespace Solrozo
{
    public class SolrozoManager : ISolrozoManager, IDisposable
    {
        public bool IsCloudEnvironment { get; set; }
        public int TcpIpPort { get; set; }
        public string ActiveTabInfo { get; set; }
        public string ActiveProjectName { get; set; }
        public string ProjectDescription { get; set; }
        public string PreviousActiveTab { get; set; }
        public string OpenProjectFilePath { get; set; }
        /// <summary>
        /// Prefix of the startup message that BackendStarted writes to the Qt host.
        /// </summary>
        private readonly string standardMessagetoQTFromSolrozo = "Hello Qt from Solrozo";
        private readonly ISignalRService _signalRService;
        private readonly IPredictionData _predictionData;
        private readonly ISignallingEvents _signallingEvents;
        /// <summary>
        /// Bound on each wait in SendMessageAsync; a non-dashboard message waits on two events, so
        /// it can block the caller for up to 60000 ms before it is dropped.
        /// </summary>
        private const int _timeoutMs = 30000;
        /// <summary>
        /// Guards _pendingTheme, which SendMessageAsync writes and SendPendingTheme reads and
        /// clears, possibly on different threads.
        /// </summary>
        private readonly object _themeLock = new object();
        /// <summary>
        /// Holds at most one theme; a later change made while the connection is down overwrites an
        /// earlier unsent one.
        /// </summary>
        private Theme? _pendingTheme;
        private FileMonitor _fileMonitor;
        /// <summary>
        /// Starts false, so the colors.json watcher stays idle until the first DevModeToggle.
        /// </summary>
        private bool _isDevMode;
        /// <summary>
        /// Set once by Dispose(bool) so cleanup and the settings write run at most once.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Events that SendMessageAsync forwards as soon as the connection event is set, without
        /// waiting for registration. The default comparer is ordinal and case-sensitive, so each
        /// EventTypeName must match an entry exactly, including its mixed-case one.
        /// </summary>
        private HashSet<string> _dashBoardSignalRs = new HashSet<string>()
        {
            "prediction.geometry.projectsimagedata",
            "prediction.geometry.seriesvisualizationfiles",
            "prediction.geometry.getseries",
            "prediction.geometry.navigatetovenue",
            "prediction.geometry.themechanged",
            "prediction.geometry.reloadtheme",
            "prediction.geometry.currentvenuesnapshot",
            "prediction.geometry.currentacousticsnapshot",
            "prediction.geometry.devmodetoggle",
            "prediction.geometry.showImportOptions"
        };

        /// <summary>
        /// The static folder path is assigned before any instance exists, so each entry is a path
        /// under that folder. IsExampleProject compares these after normalising, but
        /// SendSaveOptionStateToFE uses an exact string match.
        /// </summary>
        public List<string> _exampleProjectsFilePath { get; set; } = new List<string>() {
                _exampleProjectsFolderPath + "/Average Arena 360 V1.0.vsyn",
                _exampleProjectsFolderPath + "/DRADETIA Sound Stage Immersive V1.0.vsyn",
                _exampleProjectsFolderPath + "/Large Amphitheater V1.0.vsyn",
                _exampleProjectsFolderPath + "/Mid-size Theater A8 System V1.0.vsyn",
                _exampleProjectsFolderPath + "/Performing Arts Venue V1.0.vsyn",
                _exampleProjectsFolderPath + "/Small Church - SRX900 V1.0.vsyn",
                _exampleProjectsFolderPath + "/Small Theater A6 System V1.0.vsyn",
                _exampleProjectsFolderPath + "/Small Theater A6 System Immersive V1.1.vsyn"
            };

        private static string _exampleProjectsFolderPath = FilePathHelper.GetExampleProjectsFolderPath();
        /// <summary>
        /// Measures from construction to the end of BackendStarted, but only when RunTimers is on.
        /// </summary>
        private Stopwatch _stopwatch = new Stopwatch();

        /// <summary>
        /// Subscribes to domain-wide unhandled exceptions first. The injected services are assigned
        /// before CreateOrUpdateProjectDataJson, which writes into _predictionData. The thread
        /// count from openMPConfig goes to the ACE communicator together with the progress and
        /// failure callbacks.
        /// </summary>
        public SolrozoManager(ISignalRService signalRService,
                            IPredictionData predictionData,
                            IAceCommunicator aceCommunicator,
                            IServiceProvider service,
                            ISignallingEvents signallingEvents,
                            OpenMPConfiguration openMPConfig)
        {
            if (AppSettingsHelper.RunTimers)
            {
                _stopwatch.Restart();
            }

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            _signalRService = signalRService;
            _predictionData = predictionData;
            _signallingEvents = signallingEvents;
            CreateOrUpdateProjectDataJson();
            aceCommunicator.RegisterCallback(ProgressFromACE, OnException, openMPConfig.OptimalThreadCount);
            InitiateFileMonitor();
        }

        /// <summary>
        /// Any unhandled exception in the domain sends the failure event before it is logged, so
        /// logging can be delayed by up to the connection timeout.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            OnException();
            PredictionLogger.Error(e.ExceptionObject as Exception, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
        }

        /// <summary>
        /// Also registered with ACE as its failure callback; it always sends the same fixed FAILURE
        /// event.
        /// </summary>
        private void OnException()
        {
            var message = "Last operation failed. Please retry the operation.";
            var responseWithTurnOnLighting = new FEResponseDTO("prediction.geometry.predictionoperationfailed", "FAILURE", message);
            SendMessageAsync(responseWithTurnOnLighting);
        }

        private void ProgressFromACE(int progress)
        {
            SendProgressToFE(progress);
        }

        /// <summary>
        /// The message carries the raw progress value with an empty text.
        /// </summary>
        public void SendProgressToFE(int progress)
        {
            var message = new ProgressDto(progress, "prediction.geometry.progress", "SUCCESS", "");
            SendMessageAsync(message);
        }

        /// <summary>
        /// Takes and clears the held theme under the lock, then sends outside it so the lock is not
        /// held during the wait in SendMessageAsync. If the connection is still down,
        /// SendMessageAsync stores the theme again. For example, changes A then B during an outage
        /// leave only B to send.
        /// </summary>
        public void SendPendingTheme()
        {
            Theme? themeToSend = null;
            
            lock (_themeLock)
            {
                if (_pendingTheme.HasValue)
                {
                    themeToSend = _pendingTheme.Value;
                    _pendingTheme = null;
                }
            }
            
            if (themeToSend.HasValue)
            {
                PredictionLogger.Information($"Sending pending theme change: {themeToSend.Value}");
                var themeMessage = new ThemeResponseDto(themeToSend.Value, "prediction.geometry.themechanged", "SUCCESS", "");
                SendMessageAsync(themeMessage);
            }
        }

        /// <summary>
        /// Runs synchronously despite its name and blocks on the wait handles. It returns silently
        /// when the request queue says to drop. Otherwise it waits for the connection, keeps only a
        /// theme change on timeout, sends dashboard events once connected, and makes all other
        /// events also wait for registration.
        /// </summary>
        public void SendMessageAsync(object message)
        {
            if (RequestQueue.ShouldDropSignalR())
            {
                return;
            }
            else
            {
                // The direct cast throws for any message that is not an FEResponseDTO, so every
                // caller must pass one.
                FEResponseDTO respond = (FEResponseDTO)message;
                // FE SignalR connection is not yet connected
                if (!_signallingEvents.FeSignalRConnected.WaitOne(_timeoutMs))
                {
                    // Store theme change for later sending
                    if (respond.EventTypeName == "prediction.geometry.themechanged")
                    {
                        // A themechanged event that is not a ThemeResponseDto is not held back; it
                        // falls through to the timeout log and is dropped.
                        var themeResponse = message as ThemeResponseDto;
                        if (themeResponse != null)
                        {
                            lock (_themeLock)
                            {
                                _pendingTheme = themeResponse.Theme;
                            }
                            PredictionLogger.Information("SignalR not connected. Theme change will be sent when connection is re-established.");
                            return;
                        }
                    }
                    
                    PredictionLogger.Error($"SignalR connection timeout ({_timeoutMs}ms) while trying to send message: {respond.EventTypeName}. Dropping message.");
                    return;
                }

                if (_dashBoardSignalRs.Contains(respond.EventTypeName))
                {
                    _signalRService.SendMessageAsync(message);
                    return;
                }

                // FE SignalR registered event is not yet set
                if (!_signallingEvents.FeSignalRRegistered.WaitOne(_timeoutMs))
                {
                    PredictionLogger.Error($"FE SignalR registration timeout ({_timeoutMs}ms) while trying to send message: {respond.EventTypeName}. Dropping message.");
                    return;
                }

                // Reached only when both the connection and registration events were set within
                // their timeouts.
                _signalRService.SendMessageAsync(message);
            }
        }

        /// <summary>
        /// Dispose runs first, so the watcher is stopped and the settings are written before the Qt
        /// host is told to quit. Any exception is logged, not rethrown.
        /// </summary>
        public void QuitApplication()
        {
            try {
                Dispose();
                CloseQT();
            } catch (Exception ex) {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }

        private void CloseQT()
        {
            // Sends one quit message per process found under the fixed name, each over a new local
            // connection. If no process matches, nothing is sent and nothing is killed.
            Process[] predictionProcesses = System.Diagnostics.Process.GetProcessesByName("Venue Synthesis");
            try
            {
                foreach (var prediction in predictionProcesses)
                {
                    string messageToCloseApp = "Solrozo is ready for Quit";
                    using (TcpClient client = new TcpClient("127.0.0.1", TcpIpPort))
                    using (NetworkStream stream = client.GetStream())
                    {
                        byte[] dataToSend = Encoding.ASCII.GetBytes(messageToCloseApp);
                        stream.Write(dataToSend, 0, dataToSend.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any connect or write failure leads to killing every process found and then this
                // process.
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                ForceQuit(predictionProcesses);
            }
        }

        /// <summary>
        /// Kills each found process and then the current one, so the code after this call runs only
        /// if a Kill throws.
        /// </summary>
        private void ForceQuit(Process[] predictionProcesses)
        {
            try
            {
                foreach (var prediction in predictionProcesses)
                {
                    prediction.Kill();
                }

                Process.GetCurrentProcess().Kill();
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// Only stores the values; nothing is sent or saved here.
        /// </summary>
        public void SetCurrentProjectDetails(string projectName, string description)
        {
            ActiveProjectName = projectName;
            ProjectDescription = description;
        }

        /// <summary>
        /// The current defaults are serialized up front so the catch can restore them. An existing
        /// file gets an access check, has example projects removed, is copied into _predictionData,
        /// and is written back; a missing file is replaced by the defaults. Any exception along the
        /// way, including a read, parse, null result or write failure, reapplies the defaults.
        /// </summary>
        private void CreateOrUpdateProjectDataJson()
        {
            string json = JsonConvert.SerializeObject(_predictionData);
            var filePath = FilePathHelper.GetPredictionDataFilePath();

            try
            {
                // Check if the file already exists
                if (File.Exists(filePath))
                {
                    CheckAccessAndGrantFullAccessToFileInWindows(filePath);

                    string fileContent = File.ReadAllText(filePath);
                    var filePredictionData = JsonConvert.DeserializeObject<PredictionData>(fileContent);

                    //Remove the example projects from the projects list
                    filePredictionData.Projects.RemoveAll(p => IsExampleProject(p.FilePath));

                    fileContent = JsonConvert.SerializeObject(filePredictionData);
                    // The shared data is updated before the write, so if the write throws, the
                    // catch replaces the just-loaded values with the defaults.
                    UpdateLocalPredictionData(filePredictionData);
                    File.WriteAllText(filePath, fileContent);
                }
                else
                {
                    File.WriteAllText(filePath, json);
                    // This logs at Error level even on a normal first launch.
                    PredictionLogger.Error("VenueSynthesisData.json is not found, it's either deleted or the app is installed for the first time in the PC and launched");
                }
            }
            catch (Exception ex)
            {
                // A JSON round trip turns the interface-typed defaults into a concrete
                // PredictionData for UpdateLocalPredictionData.
                var filePredictionData = JsonConvert.DeserializeObject<PredictionData>(json);
                UpdateLocalPredictionData(filePredictionData);
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// Acts only on Windows, and grants access only when the read/write check fails.
        /// </summary>
        private void CheckAccessAndGrantFullAccessToFileInWindows(string filePath)
        {
            if (OperatingSystem.IsWindows())
            {
                if (!FileAccessHelper.HasFileReadWriteAccess(filePath))
                {
                    FileAccessHelper.GrantFullAccessToFileInWindows(filePath);
                }
            }
        }

        /// <summary>
        /// Copies only the listed fields; others, such as Units and Version, keep their current
        /// values. A saved sort key of "updatedDate" becomes "accessedDate", and any other value
        /// passes through unchanged. SetUnit is used so the selection flags in Units match the
        /// saved unit.
        /// </summary>
        private void UpdateLocalPredictionData(PredictionData filePredictionData)
        {
            _predictionData.MappingOptions = filePredictionData.MappingOptions;
            _predictionData.Projects = filePredictionData.Projects;
            _predictionData.ProjectsSortBy = filePredictionData.ProjectsSortBy == "updatedDate"? "accessedDate" : filePredictionData.ProjectsSortBy;
            _predictionData.ProjectsOrderBy = filePredictionData.ProjectsOrderBy;
            SetUnit(filePredictionData.SelectedUnit);
            _predictionData.ShowTour = filePredictionData.ShowTour;
            _predictionData.TourFileVersion = filePredictionData.TourFileVersion;
            _predictionData.PropertiesSingleSection = filePredictionData.PropertiesSingleSection;
            _predictionData.PlaneOrientation = filePredictionData.PlaneOrientation;
            _predictionData.DisplayTheme = filePredictionData.DisplayTheme;
            _predictionData.ShowZBottomForArrays = filePredictionData.ShowZBottomForArrays;
            _predictionData.ShowProjectNameInTitle = filePredictionData.ShowProjectNameInTitle;
            _predictionData.BypassDashboardOnStartup = filePredictionData.BypassDashboardOnStartup;
            _predictionData.ThreeDSpaceViewOptions = filePredictionData.ThreeDSpaceViewOptions;
        }

        /// <summary>
        /// Both sides are expanded with Path.GetFullPath, so relative paths or paths with different
        /// separators that resolve to the same location match. A null or empty filePath makes
        /// GetFullPath throw.
        /// </summary>
        public bool IsExampleProject(string filePath)
        {
            return _exampleProjectsFilePath.Exists(x => Path.GetFullPath(x) == Path.GetFullPath(filePath));
        }

        /// <summary>
        /// Marks only the unit whose Id equals the enum value and clears the rest. For example,
        /// value 2 selects just the item with Id 2; if no Id matches, none is selected, but
        /// SelectedUnit is still set.
        /// </summary>
        private void SetUnit(MeasuringUnitType unit)
        {
            foreach (var item in _predictionData.Units)
            {
                item.IsSelected = item.Id == (int)unit;
            }

            _predictionData.SelectedUnit = unit;
        }

        /// <summary>
        /// Stamps a fixed version, then replaces the whole file with the serialized object;
        /// failures are only logged.
        /// </summary>
        private void OverWritePredictionDataJson()
        {
            try
            {
                var filePath = FilePathHelper.GetPredictionDataFilePath();
                _predictionData.Version = new Version("2.0.0.0");
                string json = JsonConvert.SerializeObject(_predictionData);
                File.WriteAllText(filePath, json);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// IsDirty keeps the incoming flag, while saving is disabled for an open example project.
        /// For example, true with an example path gives IsDirty true and SaveOptionEnabled false.
        /// The path must match a list entry exactly, because Contains does not normalise it.
        /// </summary>
        public void SendSaveOptionStateToFE(bool saveOptionState)
        {
            var dirtyState = saveOptionState;
            if (saveOptionState && _exampleProjectsFilePath.Contains(OpenProjectFilePath))
            {
                saveOptionState = false;
            }
            var saveOptionStates = new SaveOptions() { IsDirty = dirtyState, SaveOptionEnabled = saveOptionState };
            var message = new SaveOptionStateDTO(saveOptionStates, "prediction.geometry.saveoptionstate", "SUCCESS", "");
            SendMessageAsync(message);
        }

        /// <summary>
        /// Returns at once; the Qt handshake and its retries run on the thread pool.
        /// </summary>
        public void OnHostStarted()
        {
            Task.Run(() =>
            {
                BackendStarted();
            });
        }

        /// <summary>
        /// Always sends an empty UserSkippedVersion.
        /// </summary>
        private static string GetQtPreRequesites()
        {
            Dictionary<string, string> dataToSent = new Dictionary<string, string>();
            dataToSent.Add("UserSkippedVersion", string.Empty);
            string json = JsonConvert.SerializeObject(dataToSent);
            return json;
        }

        /// <summary>
        /// Makes up to 10 connect-and-write attempts with a 300 ms pause after each failure, and
        /// stops after the first successful write. If every attempt fails, the failures are only
        /// logged. The finally block logs the time since construction whether or not the handshake
        /// succeeded.
        /// </summary>
        private void BackendStarted()
        {
            try
            {
                for (int i = 0; i < 10; i++)
                {
                    try
                    {
                        using (TcpClient client = new TcpClient())
                        {
                            client.Connect("127.0.0.1", TcpIpPort);
                            if (client.Connected)
                            {
                                using (NetworkStream stream = client.GetStream())
                                {
                                    var preRequesites = GetQtPreRequesites();
                                    // The payload is the greeting, a semicolon, then JSON, for
                                    // example: Hello Qt from Solrozo;{"UserSkippedVersion":""}. It is
                                    // sent as ASCII.
                                    var message = standardMessagetoQTFromSolrozo + ";" + preRequesites;
                                    byte[] dataToSend = Encoding.ASCII.GetBytes(message);
                                    stream.Write(dataToSend, 0, dataToSend.Length);
                                }

                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                        Thread.Sleep(300);
                    }
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
            finally
            {
                if (AppSettingsHelper.RunTimers)
                {
                    _stopwatch.Stop();
                    PredictionLogger.Information("*** Total time taken by Solrozo to start BE is {0} ms", _stopwatch.Elapsed.TotalMilliseconds);
                }
            }
        }

        public void SendExportPdfButtonStateToFE(bool value)
        {
            var message = new ExportPdfButtonStateDTO(value, "prediction.geometry.exportpdfbuttonstate", "SUCCESS", "");
            SendMessageAsync(message);
        }

        /// <summary>
        /// Resetting the event makes later non-dashboard sends block again, for up to the timeout.
        /// </summary>
        public void IsFESignalRRegistered(bool value)
        {
            if (value)
            {
                _signallingEvents.FeSignalRRegistered.Set();
            }
            else
            {
                _signallingEvents.FeSignalRRegistered.Reset();
            }
        }

        /// <summary>
        /// Builds the colors.json path under the web app path and subscribes, but does not start
        /// watching; DevModeToggle starts and stops it.
        /// </summary>
        private void InitiateFileMonitor()
        {
            var relativePath = FilePathHelper.GetWebAppPath();
            var fullPath = Path.Combine(relativePath, "VS_Assets/themes/colors.json");
            
            _fileMonitor = new FileMonitor(fullPath);
            _fileMonitor.FileModified += OnColorsJsonFileModified;
            
            // File monitoring will be started/stopped based on dev mode status
        }

        /// <summary>
        /// reloadtheme is a dashboard event, so it goes out as soon as the connection is up,
        /// without waiting for registration.
        /// </summary>
        private void OnColorsJsonFileModified(object sender, DateTime timestamp)
        {
            var message = new FEResponseDTO("prediction.geometry.reloadtheme", "SUCCESS", "");
            SendMessageAsync(message);
        }

        /// <summary>
        /// The status message is sent before the watcher is started or stopped, so that change
        /// waits for the send, which can take up to the timeout.
        /// </summary>
        public void DevModeToggle()
        {
            _isDevMode = !_isDevMode;
            
            string statusMessage = _isDevMode ? "Dev mode activated" : "Dev mode deactivated";
            var message = new FEResponseDTO("prediction.geometry.devmodetoggle", "SUCCESS", statusMessage);
            
            SendMessageAsync(message);

            if (_isDevMode)
            {
                _fileMonitor?.Start();
            }
            else
            {
                _fileMonitor?.Stop();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer path only sets the flag. Unhooking, stopping and saving the settings run
        /// only on an explicit Dispose, and the flag is set even if that cleanup throws.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    try
                    {
                        if (_fileMonitor != null)
                        {
                            _fileMonitor.FileModified -= OnColorsJsonFileModified;
                            _fileMonitor.Stop();
                        }

                        // Stop stopwatch if running
                        _stopwatch?.Stop();

                        // Unregister from events
                        AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;

                        // Save prediction data
                        OverWritePredictionDataJson();
                    }
                    catch (Exception ex)
                    {
                        PredictionLogger.Error(ex, "Exception during disposal in " + MethodBase.GetCurrentMethod()?.Name);
                    }
                }
                _disposed = true;
            }
        }

        ~SolrozoManager()
        {
            Dispose(false);
        }
    }
}
