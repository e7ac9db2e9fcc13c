using Infrastructure;
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using PredictionDTO.FEResponse;
using PredictionDTO.Ucf;
using System.Collections.Concurrent;
using System.Reflection;
using Utilities;
using VenueSynthesisService.Interfaces;

namespace PredictionAPIHandler.Handlers
{
    /// <summary>
    /// Event request model for Load Arrays.
    /// </summary>
    public class NewLoadArraysRequest
    {
        /// <summary>
        /// Gets or sets userActionName.
        /// </summary>
        public string UserAction { get; set; }

        /// <summary>
        /// Gets or sets Array data dtos.
        /// </summary>
        public PredictionDTO.Ucf.NewAceArraysDto ArraysDTO { get; set; }
    }

    /// <summary>
    /// Handles Load Array Requests to Ace.
    /// </summary>
    public class NewArrayLoaderHandler : INewArrayLoaderHandler
    {
        /// <summary>
        /// The _predictionEvents
        /// </summary>
        private readonly IPredictionEvents _predictionEvents;

        /// <summary>
        /// The _solrozoManager
        /// </summary>
        private readonly ISolrozoManager _solrozoManager;
        /// <summary>
        /// Gets the _arrayLoaderService
        /// </summary>
        private readonly INewArrayLoaderService _newArrayLoaderService;

        /// <summary>
        /// The _newArrayLoaderCommonService.
        /// </summary>
        private readonly INewArrayLoaderCommonService _newArrayLoaderCommonService;

        /// <summary>
        /// The _arraySystemsService.
        /// </summary>
        private readonly IArraySystemsService _arraySystemsService;

        /// <summary>
        /// The _partialPropertyService.
        /// </summary>
        private readonly IPartialPropertyService _partialPropertyService;

        /// <summary>
        /// The _mechanicalConfigurationService.
        /// </summary>
        private readonly IMechanicalConfigurationService _mechanicalConfigurationService;

        /// <summary>
        /// The _mechanicsService.
        /// </summary>
        private readonly IMechanicsService _mechanicsService;

        /// <summary>
        /// The _headroomService.
        /// </summary>
        private readonly IHeadroomService _headroomService;

        /// <summary>
        /// Ace communicator.
        /// </summary>
        private readonly IAceCommunicator _aceCommunicator;

        /// <summary>
        /// list of keyword to be used to filter ignored actions.
        /// </summary>
        private readonly List<string> _ignoredActionsList = new List<string>() { "Open GALNELIX..." };

        /// <summary>
        /// Gets or sets the array load complete.
        /// </summary>
        public ManualResetEvent ArrayLoadComplete { get; set; } = new ManualResetEvent(true);

        /// <summary>
        /// The <see cref="ArraysCollection"/>.
        /// Key - requestId.
        /// Value - Load Arrays Request Model.
        /// </summary>
        private ConcurrentDictionary<string, NewLoadArraysRequest> ArraysCollection = new ConcurrentDictionary<string, NewLoadArraysRequest>();

        /// <summary>
        /// Gets or sets the <see cref="ArrayIdRequestIdCollection"/>.
        /// Key - ArrayId.
        /// Value - RequestId.
        /// </summary>
        private ConcurrentDictionary<string, string> ArrayIdRequestIdCollection { get; set; } = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="NewArrayLoaderHandler"/> class.
        /// </summary>
        /// <param name="solrozoManager">solrozoManager.</param>
        /// <param name="arrayLoaderService">array loaders service.</param>
        /// <param name="predictionEvents">predictionEvents.</param>
        /// <param name="arraySystemsService">array systems service.</param>
        /// <param name="newArrayLoaderCommonService">new array loader common service.</param>
        /// <param name="partialPropertyService">partial property service.</param>
        /// <param name="mechanicalConfigurationService">Instance of IMechanicalConfigurationService.</param>
        /// <param name="mechanicsService">Instance of IMechanicsService.</param>
        /// <param name="headroomService">Instance of IHeadroomService</param>
        /// <param name="aceCommunicator">Instance of ACE Communicator.</param>
        public NewArrayLoaderHandler(ISolrozoManager solrozoManager,
            INewArrayLoaderService arrayLoaderService,
            IPredictionEvents predictionEvents,
            IArraySystemsService arraySystemsService,
            INewArrayLoaderCommonService newArrayLoaderCommonService,
            IPartialPropertyService partialPropertyService,
            IMechanicalConfigurationService mechanicalConfigurationService,
            IMechanicsService mechanicsService,
            IHeadroomService headroomService,
            IAceCommunicator aceCommunicator)
        {
            _solrozoManager = solrozoManager;
            _newArrayLoaderService = arrayLoaderService;
            _predictionEvents = predictionEvents;
            _arraySystemsService = arraySystemsService;
            _newArrayLoaderCommonService = newArrayLoaderCommonService;
            _partialPropertyService = partialPropertyService;
            _mechanicalConfigurationService = mechanicalConfigurationService;
            _mechanicsService = mechanicsService;
            _headroomService = headroomService;
            _aceCommunicator = aceCommunicator;

            // These subscriptions are only removed in the finalizer, and the event source holds a
            // reference to this handler, so the finalizer can't run while the source is alive.
            _predictionEvents.InitiateLoadArray += OnInitiatingLoadArray;
            _predictionEvents.LoadArrayOutputReceived += OnLoadArrayResponseReceived;
            _predictionEvents.RefreshLimitIndication += OnRefreshLimitIndication;
            _predictionEvents.ClearBoundaryPlanes += OnClearBoundaryPlanes;
        }

        /// <summary>
        /// Trigger on Clear boundary planes.
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">EventArgs</param>
        private void OnClearBoundaryPlanes(object? sender, EventArgs e)
        {
            // With "as", an args of any other type becomes null and Count() then throws; an empty
            // id list sends nothing.
            var _args = e as ArrayChangedEventArgs;
            if (_args.SystemGroupArrayIds.Count() > 0)
            {
                var _clearBoundaryPlanes = new ClearBoundaryPlanesResponseDto(_args.SystemGroupArrayIds, "prediction.geometry.clearboundaryPlanes", "SUCCESS", "");
                _solrozoManager.SendMessageAsync(_clearBoundaryPlanes);
            }
        }

        /// <summary>
        /// Trigger on Refresh Limit Indication.
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">EventArgs</param>
        private void OnRefreshLimitIndication(object? sender, EventArgs e)
        {
            // With "as", other args types become null and the next line throws
            // NullReferenceException.
            var _args = e as LimitIndicationEventArgs;
            var _headroomData = _headroomService.GetHeadroomData(_args.ActiveSplPanel, _args.SystemGroupArrayIds);
            if (_headroomData != null)
            {
                // Headroom data is merged into the local array DTOs before the limit indications
                // are read back from them, so this order matters.
                _newArrayLoaderService.EnrichLocalArrayDtoWithAceOutput(_headroomData);
                // Status is always SUCCESS here, so GetSystemGroupLimitIndication is always
                // called.
                SendSystemGroupLimitIndication(_headroomData.Select(x => x.Id), "SUCCESS", string.Empty);
                SendCabinetLimitIndication(_args.SystemGroupArrayIds);
            }
        }

        /// <summary>
        /// effects to be carried out once ace output is received for load arrays.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event Arg parameters.</param>
        private void OnLoadArrayResponseReceived(object? sender, EventArgs e)
        {
            var _args = e as LoadArraysResponseEventArgs;
            // An empty result does nothing, and ArrayLoadComplete is not set on this path.
            if (_args.NewAceArraysDto.Arrays.Count > 0)
            {
                // Ace output is merged locally first, because boundary planes and limit
                // indications are built from the enriched data.
                _newArrayLoaderService.EnrichLocalArrayDtoWithAceOutput(_args.NewAceArraysDto.Arrays.Select(x => x.AceOutput));

                SendBoundaryPlanes(_args.Status, _args.StatusMessage, _args.NewAceArraysDto);

                // Arrays are stored after boundary planes are sent but before the limit
                // indications, which read the stored data.
                _newArrayLoaderService.UpdateArraysDataTransaction(_args.NewAceArraysDto);

                var _systemGroupArrayIds = _args.NewAceArraysDto.Arrays.Select(x => x.Id);

                SendSystemGroupLimitIndication(_systemGroupArrayIds, _args.Status, _args.StatusMessage);

                SendCabinetLimitIndication(_systemGroupArrayIds);

                // Waiters are released before the undo/redo acoustic event fires.
                ArrayLoadComplete.Set();

                if (!string.IsNullOrEmpty(_args.UndoRedoActionName))
                {
                    _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs(_args.UndoRedoActionName));
                }
            }
        }

        /// <summary>
        /// Builds cabinet limit indications keyed by system group array id, for ids with the "a_"
        /// prefix that are not point sources.
        /// </summary>
        private void SendCabinetLimitIndication(IEnumerable<string> systemGroupArrayIds)
        {
            Dictionary<string, List<PredictionDTO.ArrayTemplate.LimitIndicationPropertyDTO>> results = new Dictionary<string, List<PredictionDTO.ArrayTemplate.LimitIndicationPropertyDTO>>();
            foreach (var systemGroupArrayId in systemGroupArrayIds)
            {
                // Ids without the "a_" prefix are skipped.
                if (systemGroupArrayId.StartsWith("a_"))
                {
                    var isMELDAVEL = _arraySystemsService.IsMeldavel(systemGroupArrayId);
                    var isPointSource = _arraySystemsService.IsPointSource(systemGroupArrayId);

                    if (!isPointSource)
                    {
                        var limitindication = _newArrayLoaderService.GetLimitIndicationDetails(systemGroupArrayId);
                        var mechId = _mechanicsService.GetUniqueMechanicalId(systemGroupArrayId);
                        var acousticUnits = _mechanicalConfigurationService.GetAcousticUnits(mechId);
                        var propertyDtos = _partialPropertyService.GetLimitIndicationForCabinetSection(acousticUnits, limitindication, isMELDAVEL);
                        results[systemGroupArrayId] = propertyDtos;
                    }
                }
            }
            // Nothing is sent when no array qualified.
            if (results.Count > 0)
            {
                var _limitIndication = new CabinetLimitIndicationResponseDTO(results, "prediction.geometry.cabinetlimitindication", "SUCCESS", "");
                _solrozoManager.SendMessageAsync(_limitIndication);
            }
        }

        /// <summary>
        /// Triggered on load array is initialized with the instance.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event Arg parameters.</param>
        private void OnInitiatingLoadArray(object? sender, EventArgs e)
        {
            var _args = e as LoadArraysRequestEventArgs;
            string _actionName = _args.UndoRedoActionName;
            NewAceArraysDto arraysDTO;

            //Need to provide all the MELDAVEL ids in systemgrouparray to ace load array.
            if (!string.IsNullOrEmpty(_actionName) && _actionName.Equals("Updated GALNELIX filters"))
            {
                arraysDTO = _newArrayLoaderService.GetArraysDataFromLocal(_args.SystemGroupArrayIds);
            }
            else
            {
                // Only the first id is checked. An empty list throws here, and a Meldavel first id
                // replaces the whole list with its group.
                if (_arraySystemsService.IsMeldavel(_args.SystemGroupArrayIds[0]))
                {
                    _args.SystemGroupArrayIds = _arraySystemsService.GetAllSameGroupArrayIds(_args.SystemGroupArrayIds[0]);
                }
                arraysDTO = _newArrayLoaderCommonService.GetInputForLoadArray(_args.SystemGroupArrayIds);
            }
            LoadArray(arraysDTO, _actionName, _args.ReloadProperties);
        }

        /// <summary>
        /// Load arrays using agent communicator.
        /// </summary>
        /// <param name="arraysDTO">Load Arrays dtos.</param>
        /// <param name="action">Undo/Redo action.</param>
        /// <param name="reloadArrayProperties">Flag to Update Context or Not.</param>
        /// <param name="isFullUpdateRequired">Flag to perform full Output Update is Required or Not.</param>
        public async void LoadArray(NewAceArraysDto arraysDTO, string action, bool reloadArrayProperties, bool isFullUpdateRequired = false)
        {
            // A substring match, so any action containing "Open GALNELIX..." is dropped without a load
            // but still releases waiters.
            if (!string.IsNullOrEmpty(action) && _ignoredActionsList.Any(i => action.Contains(i)))
            {
                ArrayLoadComplete.Set();
                return;
            }

            await Task.Run(() =>
            {
                try
                {
                    IEnumerable<string> arrayIdsInLocal = arraysDTO.Arrays.Select(x => x.Id);
                    if (arrayIdsInLocal.Any())
                    {
                        // Any earlier request mapping for these ids is dropped, so a late reply to
                        // an older request no longer claims them; only the newest request owns an
                        // id.
                        RemoveArrayIDFromCollection(arrayIdsInLocal);
                        string _requestId = Guid.NewGuid().ToString();
                        // Stored before Notify, because Notify reads the request back by this id.
                        ArraysCollection[_requestId] = new NewLoadArraysRequest()
                        {
                            UserAction = action,
                            ArraysDTO = arraysDTO,
                        };
                        _newArrayLoaderService.UpdateLocalArrayDTOCollection(arraysDTO);
                        // Ids must be mapped before Notify sends, or a fast reply would find no
                        // ids to keep and drop every array from its output.
                        UpdateArrayIDRequestIDCollection(arrayIdsInLocal, _requestId);
                        // The result is not used.
                        string arrayId = _arraySystemsService.GetArrayIdUsingSystemGroupArrayId(arrayIdsInLocal.First());
                        Notify(_requestId);
                    }
                    else
                    {
                        // No arrays means nothing is sent, so waiters are released at once.
                        ArrayLoadComplete.Set();
                    }
                }
                catch (Exception ex)
                {
                    ArrayLoadComplete.Set();
                    PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                }
            });
        }

        /// <summary>
        /// Removes the arrayIDs from the Collection.
        /// </summary>
        /// <param name="arrayIds">array ids to be removed.</param>
        private void RemoveArrayIDFromCollection(IEnumerable<string> arrayIds)
        {
            foreach (var id in arrayIds)
            {
                if (ArrayIdRequestIdCollection.ContainsKey(id))
                {
                    ArrayIdRequestIdCollection.Remove(id, out _);
                }
            }
        }

        /// <summary>
        /// Used to handle the ACE output received for a load arrays request.
        /// </summary>
        /// <param name="aceDataStructure">ACE output data.</param>
        private void OnLoadArrayInfoReceived(ACEDataStructure aceDataStructure)
        {
            try
            {
                string _requestId = aceDataStructure.RequestID;
                // Ids still mapped to this request; ids taken over by a newer request are not in
                // this list.
                var arrayIdsToSave = ArrayIdRequestIdCollection.Where(x => x.Value.Equals(_requestId)).Select(x => x.Key).ToList();
                // TryRemove runs first, so a reply for an unknown or already handled request does
                // nothing but still sets ArrayLoadComplete in finally.
                if (ArraysCollection.TryRemove(_requestId, out var _loadArrayRequest) && aceDataStructure.OperationType.Equals("LoadNewArrays"))
                {
                    var status = aceDataStructure.Status.ToString();
                    if (aceDataStructure.Status == AceStatus.SUCCESS)
                    {
                        string? content = aceDataStructure?.Data;
                        var data = JsonConvert.DeserializeObject<PredictionDTO.Ucf.NewLoadArraysResponse>(content);
                        if (data != null)
                        {
                            var arrayIdsInOutput = data.NewLoadArraysAceOutput.Select(x => x.Id).ToList();
                            // Output ids now owned by a newer request. For example, output {A,B}
                            // where B was reloaded leaves {A}.
                            var arrayIdsToRemoveFromResposne = arrayIdsInOutput.Except(arrayIdsToSave).ToList();

                            data.NewLoadArraysAceOutput.RemoveAll(x => arrayIdsToRemoveFromResposne.Contains(x.Id));
                            // Trimmed from the request too, so Find below matches each remaining
                            // output; an output id missing from the request gives a null arr and
                            // throws.
                            _loadArrayRequest.ArraysDTO.Arrays.RemoveAll(x => arrayIdsToRemoveFromResposne.Contains(x.Id));

                            foreach (var arrayDto in data.NewLoadArraysAceOutput)
                            {
                                var arr = _loadArrayRequest.ArraysDTO.Arrays.Find(x => x.Id == arrayDto.Id);
                                arr.AceOutput = arrayDto;
                            }

                            OnLoadArrayResponseReceived(this, new LoadArraysResponseEventArgs()
                            {
                                NewAceArraysDto = _loadArrayRequest.ArraysDTO,
                                UndoRedoActionName = _loadArrayRequest.UserAction,
                                Status = status,
                                StatusMessage = aceDataStructure.StatusMessage
                            });
                        }
                    }
                    // The mappings are cleared even when the status is not Success, so a failed
                    // request leaves no stale entries.
                    foreach (var arrayId in arrayIdsToSave)
                    {
                        ArrayIdRequestIdCollection.Remove(arrayId, out _);
                    }
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
            finally
            {
                // Always releases waiters, even on an exception or an ignored reply.
                ArrayLoadComplete.Set();
            }
        }

        /// <summary>
        /// Sends the system group limit indication.
        /// </summary>
        /// <param name="systemGroupArrayIds">The system group array ids.</param>
        /// <param name="status">The status.</param>
        /// <param name="statusMessage">The status message.</param>
        public void SendSystemGroupLimitIndication(IEnumerable<string> systemGroupArrayIds, string status, string statusMessage)
        {
            PredictionDTO.AcousticsDTO.SystemGroupLimitIndicationDTO limitIndicationValues = null;
            // Values are only fetched on success; otherwise null is sent with the failing status
            // and message.
            if (status.Equals("SUCCESS"))
            {
                limitIndicationValues = _newArrayLoaderService.GetSystemGroupLimitIndication(systemGroupArrayIds);
            }
            var sysResponseDto = new SystemGroupLimitIndicationResponseDTO(limitIndicationValues, "prediction.geometry.limitindication", status, statusMessage);
            _solrozoManager.SendMessageAsync(sysResponseDto);
        }

        /// <summary>
        /// Sends the boundary planes.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <param name="statusMessage">The status message.</param>
        /// <param name="arraysDTO">The arrays dto.</param>
        private void SendBoundaryPlanes(string status, string statusMessage, PredictionDTO.Ucf.NewAceArraysDto arraysDTO)
        {
            List<PredictionDTO.Ucf.BoundaryPlaneDTO> planes = _arraySystemsService.GetBoundaryPlanes(arraysDTO);
            var _boudaryPlanesDTO = new BoundaryPlanesResponseDTO(planes, "prediction.geometry.boundaryplane", status, statusMessage);
            _solrozoManager.SendMessageAsync(_boudaryPlanesDTO);
        }

        /// <summary>
        /// Gets array data from local from the provided ids.
        /// </summary>
        /// <param name="arrayIds">list of array Ids.</param>
        /// <returns>array data dto.</returns>
        public PredictionDTO.Ucf.NewAceArraysDto GetArraysDataFromLocal(List<string> arrayIds)
        {
            return _newArrayLoaderService.GetArraysDataFromLocal(arrayIds);
        }

        /// <summary>
        /// Updates the <see cref="ArrayIdRequestIdCollection"/>.
        /// </summary>
        /// <param name="arrayIds">array Ids.</param>
        /// <param name="requestId">request id.</param>
        private void UpdateArrayIDRequestIDCollection(IEnumerable<string> arrayIds, string requestId)
        {
            foreach (var id in arrayIds)
            {
                ArrayIdRequestIdCollection[id] = requestId;
            }
        }

        /// <summary>
        /// Notifies the send load arrays to ACE.
        /// </summary>
        /// <param name="requestId">request Id to notify ACE.</param>
        public void Notify(string requestId)
        {
            // A request that is already removed or unknown sends nothing.
            if (ArraysCollection.TryGetValue(requestId, out var _loadArrayRequest))
            {
                // Load completion is reported for these ids before the request is sent to Ace, not
                // when the reply comes back.
                _arraySystemsService.NotifyLoadArrayComplete(_loadArrayRequest.ArraysDTO.Arrays.Select(x => x.Id).ToList());
                var loadArrayRequest = _loadArrayRequest.ArraysDTO;
                string jsonString = JsonConvert.SerializeObject(loadArrayRequest);
                // The reply arrives through OnLoadArrayInfoReceived with this request id.
                _aceCommunicator.LoadArray(jsonString, requestId, OnLoadArrayInfoReceived);
            }
        }

        /// <summary>
        /// Reloads the given arrays and resets their headroom data.
        /// </summary>
        /// <param name="systemGroupArrayIds">system group Ids.</param>
        /// <param name="activeTab">active tab.</param>
        public void ResetLimitIndication(List<string> systemGroupArrayIds, string activeTab)
        {
            PredictionDTO.Ucf.NewAceArraysDto arrayDataLocal = _newArrayLoaderService.GetArraysDataFromLocal(systemGroupArrayIds);
            // Not awaited, so the headroom reset below runs before the reload has finished.
            LoadArray(arrayDataLocal, string.Empty, false, false);
            _headroomService.ResetHeadroomData(activeTab, systemGroupArrayIds);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="NewArrayLoaderHandler"/> class.
        /// </summary>
        ~NewArrayLoaderHandler()
        {
            _predictionEvents.InitiateLoadArray -= OnInitiatingLoadArray;
            _predictionEvents.LoadArrayOutputReceived -= OnLoadArrayResponseReceived;
            _predictionEvents.RefreshLimitIndication -= OnRefreshLimitIndication;
            _predictionEvents.ClearBoundaryPlanes -= OnClearBoundaryPlanes;
        }
    }
}
