/*
 * Imports venue geometry and images and reports progress and results to the front end through
 * _manager. Venue requests are queued through VenueRequestQueueHandler under a new GUID, and the
 * queued private overloads do the work. That work resets the project when needed, records an
 * ImportRequestData in _fileDetails under that GUID, and hands the file to _aceCommunicator with
 * OnGcfDataReceived as the shared reply callback. The callback removes the entry and either runs
 * the import transaction and fires the import event, or reports failure. Drag-and-drop first
 * writes the upload into a temp folder and remembers its name in FileName so later steps can
 * delete it, then asks the front end for import options.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using Interfaces;
using Newtonsoft.Json;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.FEResponse;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.RequestsDTO;
using PredictionDTO.Settings;
using PredictionDTO.Projects;
using PredictionMechanicalConfiguration;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;
using Utilities;
using VenueSynthesisService.Interfaces;
using ImageMagick;

namespace PredictionAPIHandler.Handlers
{
    /// <summary>
    /// State shared across calls lives in _fileDetails (pending ACE requests) and FileName (the
    /// current drag-and-drop temp file). Both are touched by the enqueue methods, the queued
    /// callbacks and the ACE reply callback.
    /// </summary>
    public class ImportHandler : IImportHandler
    {
        private readonly ISolrozoManager _manager;
        private readonly IPredictionEvents _predictionEvents;
        private readonly IImportService _importService;
        private readonly IProjectsService _projectsService;
        private readonly IUndoRedoService _undoRedoService;
        private readonly IProjectSettingsService _projectSettingService;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IDxfMechanical _dxfMechanical;
        private readonly IAceCommunicator _aceCommunicator;
        private readonly ITagsService _tagsService;
        /// <summary>
        /// Restarted only in LoadVenueRequest(object) when AppSettingsHelper.RunTimers is set.
        /// HandleImport passes this same instance as Timer in the import event.
        /// </summary>
        private Stopwatch _stopwatch = new Stopwatch();
        /// <summary>
        /// Prefix for every failure text sent or logged here; with an empty detail the front end
        /// receives just this prefix.
        /// </summary>
        private const string ImportFailed = "Import failed. ";
        /// <summary>
        /// Sent and logged whenever IsSkpImportUnsupported returns true.
        /// </summary>
        private const string SkpUnsupportedOnMacOs = "SketchUp (.skp) import requires macOS 14 or newer.";
        private const string PdfPageLimitError = "limited to 10 pages of PDF";
        private const string PdfEncriptedError = "can not open an encrypted document";
        private const string PdfPageLimitErrorMsg = "Importing a pdf file with more than 10 pages is not supported";
        private const string PdfEncriptedErrorMsg = "Cannot open password protected pdf file";
        /// <summary>
        /// Initial errorMsg in LoadImage, and the ArgumentException message when a drag-and-drop
        /// name resolves outside the temp folder.
        /// </summary>
        private const string ImportImageErrorMsg = "Invalid file";
        /// <summary>
        /// Keyed by the queue item id, which doubles as the ACE request id. An entry is added just
        /// before the ACE call and removed by OnGcfDataReceived or a catch block, so a reply whose
        /// id has no entry is ignored.
        /// </summary>
        private ConcurrentDictionary<string, ImportRequestData> _fileDetails = new ConcurrentDictionary<string, ImportRequestData>();


        /// <summary>
        /// Taken only in LoadVenueRequest(object), around the whole dispatch; the drag-and-drop
        /// queued callbacks do not take it.
        /// </summary>
        private readonly object _importLock = new object();
        /// <summary>
        /// Holds the bare file name, not a path, of the last temp file saved by a drag-and-drop;
        /// DeleteTempFile resets it only after a file was actually deleted.
        /// </summary>
        public string FileName { get; private set; }

        public ImportHandler(ISolrozoManager manager, IPredictionEvents predictionEvents, IImportService importService, IProjectsService projectsService, IUndoRedoService undoRedoService, IProjectSettingsService projectSettingsService, IDxfMechanical dxfMechanical, IAceCommunicator aceCommunicator, IAppSettingsService appSettingsService, ITagsService tagsService)
        {
            _manager = manager;
            _predictionEvents = predictionEvents;
            _importService = importService;
            _projectsService = projectsService;
            _undoRedoService = undoRedoService;
            _projectSettingService = projectSettingsService;
            _dxfMechanical = dxfMechanical;
            _aceCommunicator = aceCommunicator;
            _appSettingsService = appSettingsService;
            _tagsService = tagsService;
        }

        /// <summary>
        /// Deserializes an ImportProjectDTO on a thread-pool task and enqueues it under a new GUID;
        /// the real work runs later in the object overload. Bad JSON or an enqueue error sends a
        /// failure with no detail and logs it.
        /// </summary>
        public async void LoadVenueRequest(string content)
        {
            await Task.Run(() =>
            {
                ImportProjectDTO importProjectDTO = new ImportProjectDTO();
                try
                {
                    importProjectDTO = JsonConvert.DeserializeObject<ImportProjectDTO>(content);
                    var itemId = Guid.NewGuid().ToString();
                    RequestQueueDataForVenue requestQueueDataForVenue = new RequestQueueDataForVenue(importProjectDTO, itemId, string.Empty, "");
                    // Only LoadVenueRequest(object) matches Action<object>, so the queue calls the
                    // private overload, not this one.
                    Action<object> postWork = LoadVenueRequest;
                    VenueRequestQueueHandler.ProcessRequest(itemId, requestQueueDataForVenue, postWork, string.Empty);
                }
                catch (Exception ex)
                {
                    OnFailedImport(string.Empty);
                    PredictionLogger.Error(ex, ImportFailed + $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        private void LoadVenueRequest(object data)
        {
            // Timing starts here so the Timer in the import event covers parsing, ACE processing
            // and the import transaction.
            if (AppSettingsHelper.RunTimers)
            {
                _stopwatch.Restart();
            }
            // Progress runs 5 here, then 20 after the Gcf is built and 30 before validation for
            // CAD files, or 10 before loading for text files.
            _manager.SendProgressToFE(5);
            RequestQueueDataForVenue requestQueueDataForVenue = (RequestQueueDataForVenue)data;
            ImportProjectDTO importProjectDTO = (ImportProjectDTO)requestQueueDataForVenue._queueItem;
            try
            {
                lock (_importLock)
                {
                    string fileName = Path.GetFileName(importProjectDTO.FilePath);
                    // Lowercased so a name like "Plan.DXF" compares as ".dxf".
                    string extension = Path.GetExtension(importProjectDTO.FilePath).ToLowerInvariant();
                    // Checked before the CAD branch because .skp is also listed there. Even on
                    // refusal the project is reset first, matching the other failure paths.
                    if (IsSkpImportUnsupported(extension))
                    {
                        ProcessOnImportFromDashBoard(importProjectDTO.ImportFrom);
                        OnFailedImport(SkpUnsupportedOnMacOs);
                        PredictionLogger.Error(ImportFailed + SkpUnsupportedOnMacOs);
                        return;
                    }
                    // CAD-type files get a Gcf from _dxfMechanical built from the DTO's unit,
                    // grouping and line options, with the enums passed as ints. GetGcf reports
                    // failure through its return value and error text, not by throwing.
                    if (extension.Equals(ProjectConstants.DxfExtension) || extension.Equals(ProjectConstants.DwgExtension) ||
                        extension.Equals(ProjectConstants.PdfExtension) || extension.Equals(ProjectConstants.SkpExtension))
                    {
                        if (_dxfMechanical.GetGcf((int)(importProjectDTO.Unit),
                            (int)(importProjectDTO.PlanesGroupBy), (int)(importProjectDTO.LinesGroupBy),
                            importProjectDTO.ImportLines, importProjectDTO.CreateTagForLines,
                            out Gcf gcf, out string error))
                        {
                            _manager.SendProgressToFE(20);
                            HandleDxfImport(requestQueueDataForVenue, fileName, gcf, importProjectDTO.ImportFrom);
                        }
                        else
                        {
                            // On failure the project is still reset before the failure is sent, so
                            // the front end ends up on an empty untitled project.
                            ProcessOnImportFromDashBoard(importProjectDTO.ImportFrom);
                            OnFailedImport(error);
                            PredictionLogger.Error(ImportFailed + error);
                        }
                    }
                    else
                    {
                        // Any other extension is read whole as text and sent to ACE as venue
                        // content.
                        var cmd = File.ReadAllText(importProjectDTO.FilePath);
                        LoadVenue(cmd, fileName, importProjectDTO.ImportFrom, requestQueueDataForVenue._itemIdentifier);
                    }
                }
            }
            catch (Exception ex)
            {
                // The entry may already exist if the exception came after HandleDxfImport or
                // LoadVenue registered it; TryRemove does nothing when it is absent.
                _fileDetails.TryRemove(requestQueueDataForVenue._itemIdentifier, out ImportRequestData removedRequest);
                ProcessOnImportFromDashBoard(importProjectDTO.ImportFrom);
                OnFailedImport(string.Empty);
                PredictionLogger.Error(ex, ImportFailed + $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }
        /// <summary>
        /// The order matters: reset the project, register the request, then validate. The entry
        /// must exist before ValidateDXF runs, because OnGcfDataReceived drops replies whose id is
        /// not in _fileDetails. The indexer overwrites any earlier entry with the same id.
        /// </summary>
        private void HandleDxfImport(RequestQueueDataForVenue requestQueueData, string fileName, Gcf gcf, string importFrom)
        {
            ProcessOnImportFromDashBoard(importFrom);
            _fileDetails[requestQueueData._itemIdentifier] = new ImportRequestData(fileName, importFrom, gcf);
            _manager.SendProgressToFE(30);
            _aceCommunicator.ValidateDXF(JsonConvert.SerializeObject(gcf), requestQueueData._itemIdentifier, OnGcfDataReceived);
        }

        /// <summary>
        /// Sends a Failure on the geometry event with null data; for example an error "bad unit"
        /// becomes "Import failed. bad unit".
        /// </summary>
        private void OnFailedImport(string message = "")
        {
            string importMessage = ImportFailed + message;
            ThreeJsDataResponseDTO response = new ThreeJsDataResponseDTO(null, "prediction.geometry.geometrydata", ProjectConstants.Failure, importMessage);
            SendToFEImportData(response);
        }

        /// <summary>
        /// Same flow as HandleDxfImport with no Gcf. If the ACE call throws synchronously, the
        /// entry is removed and a generic failure is sent; a later asynchronous failure arrives
        /// through OnGcfDataReceived instead.
        /// </summary>
        private void LoadVenue(string fileContent, string fileName, string importFrom, string requestId)
        {
            try
            {
                ProcessOnImportFromDashBoard(importFrom);
                _fileDetails[requestId] = new ImportRequestData(fileName, importFrom, null);
                _manager.SendProgressToFE(10);
                _aceCommunicator.LoadVenue(fileName, fileContent, requestId, OnGcfDataReceived);
            }
            catch (Exception ex)
            {
                _fileDetails.TryRemove(requestId, out ImportRequestData removedRequest);
                OnFailedImport();
                PredictionLogger.Error(ex, ImportFailed + $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }
        /// <summary>
        /// Wraps in-memory file text and name and enqueues them. importFrom is stored in the queue
        /// data, but the queued work passes the literal "venue" as origin.
        /// </summary>
        public void LoadVenueOnDragAndDrop(string fileContent, string fileName, string importFrom)
        {
            try
            {
                var itemId = Guid.NewGuid().ToString();
                LoadVenueOnDragAndDropDTO loadVenueOnDragAndDropDTO = new LoadVenueOnDragAndDropDTO
                {
                    FileContent = fileContent,
                    FileName = fileName
                };
                RequestQueueDataForVenue requestQueueDataForVenue = new RequestQueueDataForVenue(loadVenueOnDragAndDropDTO, itemId, importFrom, "");
                Action<object> postWork = LoadVenueOnDragAndDrop;
                VenueRequestQueueHandler.ProcessRequest(itemId, requestQueueDataForVenue, postWork, string.Empty);
            }
            catch (Exception ex)
            {
                OnFailedImport();
                PredictionLogger.Error(ex, ImportFailed + $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }

        }

        /// <summary>
        /// Carries the import options as enums in the DTO; CreateTagForLines is not set, so it
        /// keeps the DTO default. The file itself is expected to be the temp file saved earlier by
        /// a drag-and-drop save method.
        /// </summary>
        public void LoadDxfDwgOnDragAndDrop(string fileName, string importFrom, int unit, int planesGroupBy, int linesGroupBy, bool importLines)
        {
            try
            {
                var itemId = Guid.NewGuid().ToString();
                LoadVenueOnDragAndDropDTO loadVenueOnDragAndDropDTO = new LoadVenueOnDragAndDropDTO
                {
                    FileName = fileName,
                    PlanesGroupBy = (ImportGroupBy)planesGroupBy,
                    LinesGroupBy = (ImportGroupBy)linesGroupBy,
                    ImportLines = importLines,
                    Unit = (ImportUnits)unit

                };
                RequestQueueDataForVenue requestQueueDataForVenue = new RequestQueueDataForVenue(loadVenueOnDragAndDropDTO, itemId, importFrom, "");
                Action<object> postWork = LoadDxfDwgOnDragAndDrop;
                VenueRequestQueueHandler.ProcessRequest(itemId, requestQueueDataForVenue, postWork, string.Empty);
            }
            catch (Exception ex)
            {
                OnFailedImport();
                PredictionLogger.Error(ex, ImportFailed + $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }
        /// <summary>
        /// Queued work for a dropped CAD file. It takes no lock and does not reset the project on
        /// failure. Every failure path deletes the temp file, which would otherwise stay in the
        /// drag-and-drop folder.
        /// </summary>
        private void LoadDxfDwgOnDragAndDrop(object data)
        {
            try
            {
                _manager.SendProgressToFE(5);
                RequestQueueDataForVenue requestQueueData = (RequestQueueDataForVenue)data;
                LoadVenueOnDragAndDropDTO loadVenueOnDragAndDropDTO = (LoadVenueOnDragAndDropDTO)requestQueueData._queueItem;
                // The ?? guard keeps a null name from reaching ToLowerInvariant, since
                // Path.GetExtension(null) returns null.
                if (IsSkpImportUnsupported(Path.GetExtension(loadVenueOnDragAndDropDTO.FileName ?? string.Empty).ToLowerInvariant()))
                {
                    OnFailedImport(SkpUnsupportedOnMacOs);
                    DeleteTempFile();
                    PredictionLogger.Error(ImportFailed + SkpUnsupportedOnMacOs);
                    return;
                }
                if (_dxfMechanical.GetGcf((int)(loadVenueOnDragAndDropDTO.Unit),
                            (int)(loadVenueOnDragAndDropDTO.PlanesGroupBy), (int)(loadVenueOnDragAndDropDTO.LinesGroupBy),
                            loadVenueOnDragAndDropDTO.ImportLines, loadVenueOnDragAndDropDTO.CreateTagForLines,
                            out Gcf gcf, out string error))
                {
                    _manager.SendProgressToFE(20);
                    // The origin is always "venue" here, whatever importFrom the public method
                    // received.
                    HandleDxfImport(requestQueueData, loadVenueOnDragAndDropDTO.FileName, gcf, "venue");
                }
                else
                {
                    OnFailedImport(error);
                    DeleteTempFile();
                    PredictionLogger.Error(ImportFailed + error);
                }
            }
            catch (Exception ex)
            {
                OnFailedImport();
                DeleteTempFile();
                PredictionLogger.Error(ex, ImportFailed + $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }
        /// <summary>
        /// The content is already in memory, so there is no temp file to clean up; it goes straight
        /// to LoadVenue with origin "venue".
        /// </summary>
        private void LoadVenueOnDragAndDrop(object data)
        {
            try
            {
                RequestQueueDataForVenue requestQueueDataForVenue = (RequestQueueDataForVenue)data;
                LoadVenueOnDragAndDropDTO loadVenueOnDragAndDropDTO = (LoadVenueOnDragAndDropDTO)requestQueueDataForVenue._queueItem;

                LoadVenue(loadVenueOnDragAndDropDTO.FileContent, loadVenueOnDragAndDropDTO.FileName, "venue", requestQueueDataForVenue._itemIdentifier);
            }
            catch (Exception ex)
            {
                OnFailedImport();
                PredictionLogger.Error(ex, ImportFailed + $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Returns images as data URIs keyed by index, or, for PDF, the raw file as base64.
        /// Outcomes by extension: PDF always returns a response (Failure on read error); DNG is
        /// converted to one JPEG; anything else is read as raw bytes under key 1. Null JSON or no
        /// image bytes throws ArgumentException; file-open errors in the default branch also
        /// propagate.
        /// </summary>
        public async Task<ImageResponseDTO> LoadImage(string content)
        {
            ProcessFileDTO processFile = JsonConvert.DeserializeObject<ProcessFileDTO>(content);
            var errorMsg = ImportImageErrorMsg;
            if (processFile != null)
            {
                var filepath = processFile.FilePath;
                var extension = Path.GetExtension(filepath).ToLowerInvariant();
                Dictionary<int, byte[]> imageArrays = null;

                switch (extension)
                {
                    // A PDF is returned whole as base64 in the first field, with an empty image
                    // map. A read that failed is answered with Failure and its error message.
                    case ProjectConstants.PdfExtension:
                        {
                            var base64String = ReadPdfAndConvertToBase64String(filepath, out errorMsg, out string filename);
                            ImageResponseDTO pdfResponse = new ImageResponseDTO(base64String, filename, filepath, new Dictionary<int, string>(),
                                ProjectConstants.ImportImageEvent, string.IsNullOrEmpty(errorMsg) ? ProjectConstants.Success : ProjectConstants.Failure, errorMsg);
                            return pdfResponse;
                        }

                    // An empty map from a failed conversion falls through to the throw below with
                    // the generic message.
                    case ProjectConstants.DngExtension:
                        imageArrays = ConvertDngToImage(filepath);
                        break;
                    default:
                        // Unknown extensions are read as-is. An empty file still yields one entry
                        // with zero bytes, giving a Success response whose URI ends in "base64,".
                        using (var file = new FileStream(filepath, FileMode.Open, FileAccess.Read))
                        {
                            using (MemoryStream memoryStream = new MemoryStream())
                            {
                                await file.CopyToAsync(memoryStream);
                                imageArrays = new Dictionary<int, byte[]>()
                                {
                                    { 1, memoryStream.ToArray() }
                                };
                            }
                        }
                        break;
                }

                if (imageArrays != null && imageArrays.Count > 0)
                {
                    string fileName = Path.GetFileName(filepath);
                    // The lowercased extension selects the MIME type; anything unmapped becomes
                    // PNG.
                    string contentType = this.GetContentType(extension);
                    Dictionary<int, string> images = GetImages(imageArrays, contentType);
                    ImageResponseDTO response = new ImageResponseDTO(string.Empty, fileName, filepath, images,
                        ProjectConstants.ImportImageEvent, ProjectConstants.Success, string.Empty);
                    return response;

                }

                // Reached only when DNG conversion produced nothing; errorMsg still holds
                // ImportImageErrorMsg because only the PDF branch reassigns it.
                throw new ArgumentException(errorMsg);
            }
            else
            {
                // Reached when the body deserializes to null, for example the JSON literal null.
                PredictionLogger.Error(errorMsg, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                throw new ArgumentException(errorMsg);
            }
        }

        /// <summary>
        /// Removes any drag-and-drop temp file before asking _dxfMechanical to stop its work.
        /// </summary>
        public void CancelImport()
        {
            DeleteTempFile();
            _dxfMechanical.CancelImport();
        }

        /// <summary>
        /// Deletes only a file that resolves inside the drag-and-drop folder and exists. Otherwise
        /// nothing happens and FileName is kept, so a later call can try again.
        /// </summary>
        private void DeleteTempFile()
        {
            if (!string.IsNullOrEmpty(FileName))
            {
                string tempFile = GetDragAndDropFilePath(FileName);
                if (tempFile != null && File.Exists(tempFile))
                {
                    File.Delete(tempFile);
                    FileName = string.Empty;
                }
            }
        }

        /// <summary>
        /// Returns the full path of fileName inside the drag-and-drop folder, or null if it
        /// resolves elsewhere. The trailing separator stops a sibling such as "/tmp/dd2" matching
        /// base "/tmp/dd". Example: name "../x.dxf" resolves to "/tmp/x.dxf", which lacks the
        /// prefix "/tmp/dd/", so the result is null. An absolute name replaces the base in
        /// Path.Combine and is rejected the same way. The ordinal comparison is case-sensitive.
        /// </summary>
        private static string GetDragAndDropFilePath(string fileName)
        {
            string baseFolder = Path.GetFullPath(FilePathHelper.GetTempPathForDragAndDrop());
            string basePrefix = Path.EndsInDirectorySeparator(baseFolder) ? baseFolder : baseFolder + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(baseFolder, fileName));
            return fullPath.StartsWith(basePrefix, StringComparison.Ordinal) ? fullPath : null;
        }

        /// <summary>
        /// Keeps the input keys and builds a data URI per entry; for example bytes 01 02 03 with
        /// type m give "data:m;base64,AQID".
        /// </summary>
        private Dictionary<int, string> GetImages(Dictionary<int, byte[]> imageArrays, string mimeType)
        {
            Dictionary<int, string> images = new Dictionary<int, string>();

            foreach (var kvp in imageArrays)
            {
                string imgSrc = "data:" + mimeType + ";base64," + Convert.ToBase64String(kvp.Value);
                images.Add(kvp.Key, imgSrc);
            }

            return images;
        }

        /// <summary>
        /// Shared reply callback for ValidateDXF and LoadVenue. The temp file is deleted first, on
        /// every reply. Only replies whose RequestID is still pending are handled, and SUCCESS and
        /// PARTIAL_SUCCESS both proceed to import.
        /// </summary>
        private void OnGcfDataReceived(ACEDataStructure aceDataStructure)
        {
            try
            {
                DeleteTempFile();
                if (_fileDetails.TryRemove(aceDataStructure.RequestID, out ImportRequestData importRequestData))
                {
                    if (aceDataStructure?.Status == AceStatus.SUCCESS || aceDataStructure?.Status == AceStatus.PARTIAL_SUCCESS)
                    {
                        HandleImport(aceDataStructure, importRequestData);
                    }
                    else
                    {
                        OnFailedImport();
                        // Only the text before the first ';' is logged; for example "Bad layer;at
                        // 3" logs "Import failed. Bad layer". The front end receives only the
                        // generic failure.
                        var splitMessage = aceDataStructure.StatusMessage.Split(';');
                        PredictionLogger.Error($"{ImportFailed}" + $"{splitMessage[0]}");
                    }
                }
            }
            catch (Exception ex)
            {
                // Clears the pending entry in case the exception came before the removal above.
                _fileDetails.TryRemove(aceDataStructure.RequestID, out ImportRequestData removedRequest);
                OnFailedImport();
                PredictionLogger.Error(ex, $"{ImportFailed}" + $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Clears undo/redo history for "1" before the import transaction replaces the venue.
        /// Planes with unique corners come back as the return value and those with duplicate
        /// corners through the out parameter; when that second collection is empty the event
        /// reports every plane as unique.
        /// </summary>
        private void HandleImport(ACEDataStructure aceDataStructure, ImportRequestData importRequestData)
        {
            _undoRedoService.ClearUndoRedo("1");
            var threeJs = _importService.ImportVenueTransaction(aceDataStructure, importRequestData, out ThreeJs threeJsImportedPlanes,
                out Dictionary<string, string> gcfThreeJsPlaneIds);
            _predictionEvents.FireOnImport(this, new ImportEventArgs
            {
                ThreeJsWithUniqueCornersInPlanes = threeJs,
                ThreeJsWithDuplicateCornersInPlanes = threeJsImportedPlanes,
                IsAllPlanesHasUniqueCorners = threeJsImportedPlanes.PlaneDataCollection.Count == 0,
                RequestId = aceDataStructure.RequestID,
                GcfThreeJsPlaneIds = gcfThreeJsPlaneIds,
                AceStatus = aceDataStructure.Status,
                AceStatusMessage = aceDataStructure.StatusMessage,
                ImportOperationFrom = importRequestData.ImportOperationFrom,
                Timer = _stopwatch
            });


            // If a tag is soloed, with a non-empty key, solo is switched off and listeners are
            // told with IsSolo false and the tag's child ids.
            KeyValuePair<string, List<string>> soloTagAndItsChildIds = _tagsService.GetSoloTagAndItsChildIds();
            if (!string.IsNullOrEmpty(soloTagAndItsChildIds.Key))
            {
                _tagsService.SoloTag(soloTagAndItsChildIds.Key, false);
                SoloTagParameters solotagParameter = new SoloTagParameters
                {
                    IsSolo = false,
                    SoloTagIdAndItsChildrenIds = soloTagAndItsChildIds
                };
                _predictionEvents.FireTagsHideAndSoloStateChanged(this, new TagsObjectsHideStateEventArgs {SoloTagParameters = solotagParameter });
            }
        }

        /// <summary>
        /// When the import does not come from the venue view, starts a new untitled project. It
        /// clears the open path, sets tab "1", replaces the transaction, then pushes paste state,
        /// PDF export state, settings, details and SPL settings to the front end. The new
        /// transaction is created before project details and settings are read. A null importFrom
        /// throws here.
        /// </summary>
        private void ProcessOnImportFromDashBoard(string importFrom)
        {
            if (!importFrom.Equals(ProjectConstants.ImportVenue))
            {
                _manager.OpenProjectFilePath = string.Empty;
                _manager.ActiveTabInfo = "1";
                _projectsService.ClearTransaction();
                _projectsService.CreateNewProjectTransaction();
                SetActiveProjectInfo();
                SendPasteStateToFE();
                _manager.SendExportPdfButtonStateToFE(false);
                SendProjectSettingsData();
                // The same new-project details are both sent to the front end and stored in the
                // settings transaction.
                var projectDetail = _projectsService.GetProjectDetailsOnNewProject("Untitled Project", string.Empty);
                SendProjectDetails(projectDetail);
                _projectSettingService.SetProjectDetailsTransaction(projectDetail);
                SendSplSettings(_projectsService.GetSplSettings());
                _predictionEvents.FireProjectSettingsChangedEvent(this, new Infrastructure.ProjectSettingsEventArgs { PageType = _manager.ActiveTabInfo });
            }
        }

        /// <summary>
        /// Sends project details as a Success on the project-details event.
        /// </summary>
        private void SendProjectDetails(ProjectDetailsDto projectDetails)
        {
            ProjectDetailsResponseDto projectDetailsResponse = new ProjectDetailsResponseDto(projectDetails,
                                            ProjectConstants.GetProjectDetailsEvent, ProjectConstants.Success, string.Empty);
            _manager.SendMessageAsync(projectDetailsResponse);
        }

        /// <summary>
        /// Sends the project's SPL settings as a Success on the SPL event.
        /// </summary>
        private void SendSplSettings(SPLSettings splSettings)
        {
            SplSettingsResponseDto splSettingsResponse = new SplSettingsResponseDto(splSettings,
                                            ProjectConstants.GetSplSettingsEvent, ProjectConstants.Success, string.Empty);

            _manager.SendMessageAsync(splSettingsResponse);
        }
        /// <summary>
        /// Sends loader state as a Success on the show-loader event.
        /// </summary>
        private void SendShowLoaderSignalR(ShowLoaderData showLoaderData)
        {
            var response = new ShowLoaderStateDTO(showLoaderData, ProjectConstants.ShowLoaderState, ProjectConstants.Success, string.Empty);
            _manager.SendMessageAsync(response);
        }

        /// <summary>
        /// Forwards the project service's paste-disabled message unchanged.
        /// </summary>
        private void SendPasteStateToFE()
        {
            _manager.SendMessageAsync(_projectsService.GetPasteStateDisabled());
        }

        private void SendToFEImportData(ThreeJsDataResponseDTO threeJsData)
        {
            _manager.SendMessageAsync(threeJsData);
        }

        /// <summary>
        /// Sets the current project to "Untitled Project" with an empty second value, matching the
        /// new project created in ProcessOnImportFromDashBoard.
        /// </summary>
        private void SetActiveProjectInfo()
        {
            _manager.SetCurrentProjectDetails("Untitled Project", string.Empty);
        }

        /// <summary>
        /// The settings are sent even when null, with status Failure, so the front end always gets
        /// a reply.
        /// </summary>
        private void SendProjectSettingsData()
        {
            string status = ProjectConstants.Failure;
            var projectSettingDetails = _projectSettingService.GetProjectSettings();
            if (projectSettingDetails != null)
            {
                status = ProjectConstants.Success;
            }
            SettingsResponseDTO GetProjectSettingsDTOResponse = new SettingsResponseDTO(projectSettingDetails,
               ProjectConstants.GetSettingsEvent, status, string.Empty);

            _manager.SendMessageAsync(GetProjectSettingsDTOResponse);
        }
        /// <summary>
        /// Never throws. On any read error it returns an empty base64 string and file name with
        /// errorMsg set, which LoadImage turns into a Failure response.
        /// </summary>
        private string ReadPdfAndConvertToBase64String(string filePath, out string errorMsg, out string fileName)
        {
            errorMsg = string.Empty;
            fileName = string.Empty;
            string base64String = string.Empty;
            try
            {
                base64String = GetBase64StringFromPdf(filePath);
                fileName = Path.GetFileName(filePath);
            }
            catch (Exception ex)
            {
                errorMsg = $"Import failed. Unable to convert PDF to image. ";
                PredictionLogger.Error(ex, "Exception in ConvertPdfToImage file copy");
            }

            return base64String;
        }

        /// <summary>
        /// Reads the whole file into memory; base64 grows it by 4/3, for example 3 bytes become 4
        /// characters.
        /// </summary>
        public string GetBase64StringFromPdf(string filePath)
        {
            byte[] pdfBytes = File.ReadAllBytes(filePath);
            string base64String = Convert.ToBase64String(pdfBytes);
            return base64String;
        }
        /// <summary>
        /// Uses Magick.NET to decode the file as DNG and re-encode it as JPEG in memory under key
        /// 1. Exceptions are logged and an empty map is returned.
        /// </summary>
        private Dictionary<int, byte[]> ConvertDngToImage(string filepath)
        {
            Dictionary<int, byte[]> imageArrays = new Dictionary<int, byte[]>();
            try
            {
                ////Read the Dng fileStream
                using (MagickImage image = new MagickImage(filepath, MagickFormat.Dng))
                {
                    using (MemoryStream memStream = new MemoryStream())
                    {
                        image.Format = MagickFormat.Jpg;
                        image.Write(memStream);
                        imageArrays.Add(1, memStream.ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }

            return imageArrays;
        }

        private string GetContentType(string extension)
        {
            // Keys match the lowercased extension exactly, so callers must lowercase first, as
            // LoadImage does.
            var mappings = new Dictionary<string, string>()
            {
                { ProjectConstants.PdfExtension, ProjectConstants.MimetypeImagePng },
                { ProjectConstants.PngExtension, ProjectConstants.MimetypeImagePng },
                { ProjectConstants.JpgExtension, ProjectConstants.MimetypeImageJpeg },
                { ProjectConstants.JpegExtension, ProjectConstants.MimetypeImageJpeg },
                { ProjectConstants.SvgExtension, ProjectConstants.MimetypeImageSvgXml },
                { ProjectConstants.DxfExtension, ProjectConstants.MimetypeImageSvgXml },
                { ProjectConstants.DngExtension, ProjectConstants.MimetypeImageJpeg },
            };

            if (!mappings.ContainsKey(extension))
            {
                return ProjectConstants.MimetypeImagePng; // Default mime type
            }

            return mappings[extension];
        }
        /// <summary>
        /// Asks _dxfMechanical for the unit stored in the file; -1 means none was found. Example:
        /// unit 3 sends DisableUnits true with SelectedUnit 3, while -1 leaves units editable and
        /// preselects the app's unit. Every failure deletes any temp file and sends empty options
        /// with status Failure.
        /// </summary>
        public void GetUnitFromFile(string body, string eventType="")
        {
            try
            {
                // An omitted event name falls back to the normal import-options event;
                // drag-and-drop callers pass their own.
                eventType = string.IsNullOrEmpty(eventType) ? ProjectConstants.ShowImportOptionsEvent : eventType;
                ImportUnitModel importUnitDTO = JsonConvert.DeserializeObject<ImportUnitModel>(body);
                var extension = Path.GetExtension(importUnitDTO.FilePath).ToLowerInvariant();
                if (IsSkpImportUnsupported(extension))
                {
                    DeleteTempFile();
                    SendImportOptionsSignalRToFE(eventType, new ImportOptions(), ProjectConstants.Failure, ImportFailed + SkpUnsupportedOnMacOs);
                    PredictionLogger.Error(ImportFailed + SkpUnsupportedOnMacOs);
                    return;
                }
                var unit = _dxfMechanical.GetUnitFromFile(importUnitDTO.FilePath,
                    extension.Equals(ProjectConstants.PdfExtension), out string error);
                if (string.IsNullOrEmpty(error))
                {
                    ImportOptions importOptions = new ImportOptions();
                    importOptions.DisableUnits = (unit != -1);
                    importOptions.SelectedUnit = unit != -1 ? unit : GetSelectedUnitFromApp();
                    SendImportOptionsSignalRToFE(eventType, importOptions, ProjectConstants.Success, string.Empty);
                }
                else
                {
                    HandleGetUnitsFailure(eventType, error);
                }
            }
            catch (Exception ex)
            {
                HandleGetUnitsFailure(eventType, ex.Message);
            }
        }
        /// <summary>
        /// True only for ".skp" on macOS below 14.0.0; on other platforms SketchUp files go
        /// through.
        /// </summary>
        private static bool IsSkpImportUnsupported(string fileExtension)
        {
            return fileExtension.Equals(ProjectConstants.SkpExtension) && OperatingSystem.IsMacOS() && !OperatingSystem.IsMacOSVersionAtLeast(14, 0, 0);
        }
        /// <summary>
        /// The front end receives only the generic prefix; the detailed error is logged.
        /// </summary>
        private void HandleGetUnitsFailure(string eventType, string error)
        {
            DeleteTempFile();
            SendImportOptionsSignalRToFE(eventType, new ImportOptions(), ProjectConstants.Failure, ImportFailed);
            PredictionLogger.Error(ImportFailed + error);
        }
        /// <summary>
        /// Creates the folder, rejects names that escape it, and sets FileName before writing so a
        /// failed write can still be cleaned up. FileMode.Create overwrites a file of the same
        /// name. The using disposes the reader's base stream. GetUnitFromFile handles its own
        /// failures, so this catch mostly covers folder, path and write errors.
        /// </summary>
        public void SaveDxfTempFileOnDragAndDrop(StreamReader reader, string fileName)
        {

            try
            {
                Directory.CreateDirectory(FilePathHelper.GetTempPathForDragAndDrop());
                string outPath = GetDragAndDropFilePath(fileName) ?? throw new ArgumentException(ImportImageErrorMsg);
                FileName = fileName;
                using (Stream stream = reader.BaseStream)
                {
                    using (var fileStream = new FileStream(outPath, FileMode.Create, FileAccess.Write))
                    {
                        stream.CopyTo(fileStream);
                    }
                }
                ImportUnitModel importUnitDTO = new ImportUnitModel
                {
                    FilePath = outPath,
                };
                // Triggers the import-options reply that the front end needs before calling
                // LoadDxfDwgOnDragAndDrop.
                GetUnitFromFile(JsonConvert.SerializeObject(importUnitDTO), ProjectConstants.ShowImportOptionsDragDropEvent);

            }
            catch (Exception ex)
            {
                DeleteTempFile();
                SendImportOptionsSignalRToFE(ProjectConstants.ShowImportOptionsDragDropEvent, new ImportOptions(), ProjectConstants.Failure, string.Empty);
                PredictionLogger.Error(ex, $"{ImportFailed}" + $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }
        /// <summary>
        /// Same flow as the StreamReader version, except the caller's stream is left open here.
        /// </summary>
        public void SaveTempFileOnDragAndDrop(Stream stream, string fileName)
        {

            try
            {
                Directory.CreateDirectory(FilePathHelper.GetTempPathForDragAndDrop());
                string outPath = GetDragAndDropFilePath(fileName) ?? throw new ArgumentException(ImportImageErrorMsg);
                FileName = fileName;
                using (var fileStream = new FileStream(outPath, FileMode.Create, FileAccess.Write))
                {
                    stream.CopyTo(fileStream);
                }
                ImportUnitModel importUnitDTO = new ImportUnitModel
                {
                    FilePath = outPath,
                };
                GetUnitFromFile(JsonConvert.SerializeObject(importUnitDTO), ProjectConstants.ShowImportOptionsDragDropEvent);
            }
            catch (Exception ex)
            {
                DeleteTempFile();
                SendImportOptionsSignalRToFE(ProjectConstants.ShowImportOptionsDragDropEvent, new ImportOptions(), ProjectConstants.Failure, string.Empty);
                PredictionLogger.Error(ex, $"{ImportFailed}" + $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }
        /// <summary>
        /// Null before any drag-and-drop save and empty after a successful deletion.
        /// </summary>
        public string GetFileNameForImportDxfDwg()
        {
            return FileName;
        }
        /// <summary>
        /// Wraps import options in a DTO under the given event name and status and sends it.
        /// </summary>
        private void SendImportOptionsSignalRToFE(string eventName, ImportOptions importOptions, string status, string message = "")
        {
            ImportOptionsDto importOptionsDto = new ImportOptionsDto(importOptions,
                                            eventName, status, message);
            _manager.SendMessageAsync(importOptionsDto);
        }
        /// <summary>
        /// Maps the app's metric setting to Meters and feet to Feet; any other value gives -1,
        /// which then goes to the front end as SelectedUnit.
        /// </summary>
        private int GetSelectedUnitFromApp()
        {
            var selectedUnitFromApp = _appSettingsService.GetSelectedUnit();
            int selectedUnit = -1;
            switch (selectedUnitFromApp)
            {
                case ProjectConstants.MetricUnit:
                    selectedUnit = (int)ImportUnits.Meters;
                    break;
                case ProjectConstants.FeetUnit:
                    selectedUnit = (int)ImportUnits.Feet;
                    break;
            };
            return selectedUnit;
        }
    }
}
