/*
 * Runs 3D QuickSPL and coverage SPL predictions. TriggerQuickSPL stores a pending request and asks
 * the load-arrays notifier to call Notify with that request id. Notify builds the arrays, planes
 * and project data and sends them to ACE with OnQuickSPL as the reply callback. Two concurrent
 * maps are shared across these steps: pending requests by request id, and, for each array, the id
 * of the latest request that sent it. On a reply, arrays whose latest request is newer are
 * dropped, the rest goes to the front end, to load-array listeners and to the headroom service,
 * and the request's entries are cleared.
 */
using System.Collections.Concurrent;
using System.Reflection;
using Infrastructure;
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using PredictionDTO;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.FEResponse;
using PredictionDTO.Ucf;
using PredictionSnapshots.Interfaces;
using Utilities;
using VenueSynthesisService.Interfaces;

namespace PredictionAPIHandler.Handlers
{
    /// <summary>
    /// Per-request state held in the pending map. SplArrayIds and ActiveTab are set when the
    /// request is triggered. Notify fills in NewAceArraysDto and DateTime just before sending.
    /// NewAceArraysDto is later pruned of stale arrays and given each array's ACE output.
    /// </summary>
    public class QuickSplRequest
    {
        public NewAceArraysDto NewAceArraysDto { get; set; }
        public string UndoRedoActionName { get; set; }
        public DateTime DateTime { get; set; }
        public List<string> SplArrayIds { get; set; }
        public bool IsLoadArraysRequired { get; set; }
        public string ActiveTab { get; set; }
    }

    public class QuickSPLHandler : IQuickSPLHandler, IArrayLoaderWatcher
    {
        private readonly ISolrozoManager _solrozoManager;
        private readonly IProjectSettingsSnapshot _projectSettingsSnapshot;
        private readonly IArraySystemsService _arraySystemsService;
        private readonly IPredictionEvents _predictionEvents;
        private readonly ILoadArraysNotifier _loadArraysNotifier;
        private readonly IHeadroomService _headroomService;
        private readonly ISignallingEvents _signallingEvents;
        private readonly IAceCommunicator _aceCommunicator;
        private readonly ICoverageService _coverageService;
        /// <summary>
        /// Maps each array id to the latest request that sent it. Notify overwrites the entry on
        /// every send, so an older reply can tell it has been superseded. Entries are removed when
        /// their request's reply is handled or when InitiateSPL names the array.
        /// </summary>
        private ConcurrentDictionary<string, string> ArrayIdRequestIdCollection { get; set; } = new();
        /// <summary>
        /// Pending requests by request id; an entry is added on trigger and removed when a
        /// matching QuickSPL reply arrives, or in Notify when nothing is sent.
        /// </summary>
        private ConcurrentDictionary<string, QuickSplRequest> _requestIds = new();

        public QuickSPLHandler(ISolrozoManager solrozoManager, IProjectSettingsSnapshot projectSettingsSnapshot,
            IPredictionEvents predictionEvents,
            IArraySystemsService arraySystemsService, ILoadArraysNotifier loadArraysNotifier, IHeadroomService headroomService, ISignallingEvents signallingEvents, IAceCommunicator aceCommunicator, ICoverageService coverageService)
        {
            _solrozoManager = solrozoManager;
            _projectSettingsSnapshot = projectSettingsSnapshot;
            _arraySystemsService = arraySystemsService;
            _predictionEvents = predictionEvents;
            _loadArraysNotifier = loadArraysNotifier;
            _headroomService = headroomService;
            _signallingEvents = signallingEvents;
            _aceCommunicator = aceCommunicator;
            _coverageService = coverageService;
            _predictionEvents.InitiateSPL += OninitiateSPL;
            _predictionEvents.ClearQuickSpl += OnClearQuickSpl;
        }

        /// <summary>
        /// Tells the front end to clear QuickSPL results only in 3D mode with 3D mapping off, only
        /// for ArrayChangedEventArgs, and only when at least one array id is given.
        /// </summary>
        private void OnClearQuickSpl(object sender, EventArgs e)
        {
            if (e is ArrayChangedEventArgs arrayChangedeventArgs)
            {
                if (AcousticStateSettings.ActiveMode == "3D" && !AcousticStateSettings.Is3dMappingOn)
                {
                    if (arrayChangedeventArgs.SystemGroupArrayIds.Count() > 0)
                    {
                        var clearQuickSplResponseDto = new ClearQuickSplResponseDto(arrayChangedeventArgs.SystemGroupArrayIds, "prediction.geometry.clearquickspl", "SUCCESS", "");
                        _solrozoManager.SendMessageAsync(clearQuickSplResponseDto);
                    }
                }
            }
        }
        /// <summary>
        /// Drops the latest-request mapping for each named array; a reply still in flight for those
        /// arrays then finds no mapping, so IsResponseStale treats them as stale.
        /// </summary>
        private void OninitiateSPL(object sender, EventArgs e)
        {
            var eventArgs = e as InitiateSPLEventArgs;
            foreach (var systemGroupArrayID in eventArgs.SystemGroupArrayIds)
            {
                ArrayIdRequestIdCollection.TryRemove(systemGroupArrayID, out _);
            }
        }

        /// <summary>
        /// Reply callback given to ACE in Notify, ignored unless the request id is still pending
        /// and the operation is QuickSPL. On a non-SUCCESS status nothing is sent to the front end,
        /// but the request and its mappings are still removed and post-processing still fires. Any
        /// exception, including a failed deserialization, is logged and skips the remaining steps.
        /// </summary>
        private void OnQuickSPL(ACEDataStructure aceDataStructure)
        {
            try
            {
                string requestId = aceDataStructure.RequestID;
                if (_requestIds.TryGetValue(requestId, out QuickSplRequest quickSplRequest) && aceDataStructure.OperationType.Equals("QuickSPL"))
                {
                    var res = aceDataStructure.Data;
                    string status = "FAILURE";
                    NewQuickSplAceResponse newQuickSplAceResponse = null;
                    if (aceDataStructure.Status.ToString().Equals("SUCCESS"))
                    {
                        status = "SUCCESS";
                        newQuickSplAceResponse = JsonConvert.DeserializeObject<NewQuickSplAceResponse>(res);
                    }
                    if (newQuickSplAceResponse != null)
                    {
                        // Pruning runs before the response is built so the impact points,
                        // load-array outputs and stored arrays all lose the same superseded
                        // arrays.
                        DiscardStaleArraysInResponse(newQuickSplAceResponse, quickSplRequest);
                        // Only the quickspl tab is answered as quickspldata; any other tab value
                        // is answered as coveragespldata.
                        var methodType = quickSplRequest.ActiveTab == "quickspl" ? "prediction.geometry.quickspldata" : "prediction.geometry.coveragespldata";
                        var response = new SPLImpactPointsResponseDTO(newQuickSplAceResponse.ImpactPoints, methodType,
                            status, aceDataStructure.StatusMessage);
                        _solrozoManager.SendMessageAsync(response);
                        ProcessLoadArraysOutput(quickSplRequest, newQuickSplAceResponse.NewLoadArraysAceOutput, status, aceDataStructure.StatusMessage);
                        UpdateShowRaysContextMenuState(newQuickSplAceResponse.ImpactPoints);
                    }
                    _requestIds.Remove(requestId, out _);
                    // Removes only mappings that still point at this request; arrays already
                    // remapped to a newer request keep that mapping, so that request's reply is
                    // not judged stale.
                    var toBeRemoved = ArrayIdRequestIdCollection.Where(x => x.Value.Equals(requestId)).Select(x => x.Key);
                    foreach (var keyToRemove in toBeRemoved)
                    {
                        ArrayIdRequestIdCollection.TryRemove(keyToRemove, out _);
                    }
                    _predictionEvents.FirePostProcessing3dSpl(this, EventArgs.Empty);
                }
            }
            catch (Exception exception)
            {
                PredictionLogger.Error(exception, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }
        //Here we are discarding the Array if that is present in response of NewQuickSplAceResponse
        //but it is not present in current Request.Example: quickspl is applied and loadarray is completed
        //But before quickspl response, user clicked loadarray again, In current request we will be sending loadarray,quickspl data.
        //Response of NewQuickSplAceResponse will be ignored as it is generated based on old arrays
        private void DiscardStaleArraysInResponse(NewQuickSplAceResponse newQuickSplAceResponse, QuickSplRequest quickSplRequest)
        {
            var arrayIdsInResponse = newQuickSplAceResponse.ImpactPoints.Select(x => x.ArrayID);
            var arrayIdsToDiscard = new List<string>();
            foreach (var arrayId in arrayIdsInResponse)
            {
                if (IsResponseStale(arrayId, quickSplRequest.DateTime))
                {
                    arrayIdsToDiscard.Add(arrayId);
                }
            }
            if (arrayIdsToDiscard.Count > 0)
            {
                // The same ids are removed from all three lists, so the outgoing response and
                // ProcessLoadArraysOutput see one consistent set of arrays.
                newQuickSplAceResponse.ImpactPoints.RemoveAll(x => arrayIdsToDiscard.Contains(x.ArrayID));
                newQuickSplAceResponse.NewLoadArraysAceOutput.RemoveAll(x => arrayIdsToDiscard.Contains(x.Id));
                quickSplRequest.NewAceArraysDto.Arrays.RemoveAll(x => arrayIdsToDiscard.Contains(x.Id)); //removing discarded arrays from  NewAceArraysDto
            }
        }

        /// <summary>
        /// Attaches each ACE load-array output to the request array with the same id. It then
        /// publishes the updated arrays with an empty undo/redo action name and passes the outputs
        /// to the headroom service under the quickspl key.
        /// </summary>
        private void ProcessLoadArraysOutput(QuickSplRequest quickSplRequest, List<NewLoadArraysAceOutput> newLoadArraysAceOutput, string status, string statusMessage)
        {
            foreach (NewLoadArraysAceOutput newLoadArrayAceOutput in newLoadArraysAceOutput)
            {
                var arrayDTO = quickSplRequest.NewAceArraysDto.Arrays.Find(x => x.Id == newLoadArrayAceOutput.Id);
                arrayDTO.AceOutput = newLoadArrayAceOutput;
            }
            _predictionEvents.OnLoadArrayOutputReceived(this, new LoadArraysResponseEventArgs()
            {
                NewAceArraysDto = quickSplRequest.NewAceArraysDto,
                UndoRedoActionName = string.Empty,
                Status = status,
                StatusMessage = statusMessage
            });

            _headroomService.UpdateHeadroomData("quickspl", newLoadArraysAceOutput);
        }

        /// <summary>
        /// Returns true when the array has no mapping or its mapped request is no longer pending.
        /// Otherwise the array is stale only when the replying request was sent before the mapped
        /// one. Example: request A sends array X at t1, then request B resends X at t2 &gt; t1 and
        /// remaps X to B. A's reply finds t1 &lt; t2 and drops X, while B's own reply finds t2 &lt;
        /// t2 false and keeps it.
        /// </summary>
        private bool IsResponseStale(string arrayId, DateTime currentRequestTimeStamp)
        {
            if (ArrayIdRequestIdCollection.TryGetValue(arrayId, out string requestId) && _requestIds.TryGetValue(requestId, out QuickSplRequest arrayRequest))
                return currentRequestTimeStamp < arrayRequest.DateTime;
            else return true;
        }

        /// <summary>
        /// Maps each array id to true only when that array has no on-axis impact points, so an
        /// array with 3 on-axis points is sent as false. A null list sends FAILURE with an empty
        /// state map.
        /// </summary>
        private void UpdateShowRaysContextMenuState(List<ImpactPointsACEResponse> impactPointsACEResponse)
        {
            var acousticHideShowResponse = new AcousticHideShowResponse();
            string status = "FAILURE";
            if (impactPointsACEResponse != null)
            {
                status = "SUCCESS";
                foreach (var item in impactPointsACEResponse)
                {
                    bool isEnabled = false;
                    if (item.OnAxisImapctPoints.Count == 0)
                    {
                        isEnabled = true;
                    }
                    acousticHideShowResponse.ArraysState.Add(item.ArrayID, isEnabled);
                }
            }
            //send a response to disable / enable collapse all and show rays options
            var data = new ShowRaysResponseDTO(acousticHideShowResponse, "prediction.geometry.collapseshowrays", status, "");
            _solrozoManager.SendMessageAsync(data);
        }
        /// <summary>
        /// Waits up to FIVE_SECONDS_TIMEOUT for the GCF snapshot signal and goes on even on
        /// timeout, after logging an error. It stores a pending request that has no timestamp yet
        /// and registers this handler, so Notify later runs with the same id.
        /// </summary>
        public void TriggerQuickSPL(SPLEventArgs splEventArgs, string activeTab)
        {
            if (!_signallingEvents.GcfSnapshotSignal.WaitOne(PredictionConstants.FIVE_SECONDS_TIMEOUT))
            {
                PredictionLogger.Error("GcfSnapshot is not ready. The Planes data sent to ACE may not be correct with QuickSPL request");
            }
            try
            {
                var requestId = Guid.NewGuid().ToString();
                //Some SPL Tags may contain both passive and active rigs, so filter them
                var splArrayIds = _arraySystemsService.Get3dSplArrayIds(splEventArgs.SystemGroupArrayIds);
                _requestIds[requestId] = new QuickSplRequest() { UndoRedoActionName = splEventArgs.UndoRedoActionName, SplArrayIds = splArrayIds, ActiveTab = activeTab };
                _loadArraysNotifier.NotifyWhenReady(requestId, new LoadArrayWatcher() { Sender = this, SystemGroupArrayIds = splArrayIds }); //once LoadArray completes calls the Notify method in current class          
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }

        }

        /// <summary>
        /// Points every outgoing array at this request and replaces any older request id; this
        /// replacement is what makes replies to earlier requests for the same arrays stale.
        /// </summary>
        private void UpdateArrayIDRequestIDCollection(NewAceArraysDto arraysDTO, string requestId)
        {
            List<string> arrayIDs = arraysDTO.Arrays.Select(x => x.Id).ToList();
            foreach (string arrayID in arrayIDs)
            {
                ArrayIdRequestIdCollection.AddOrUpdate(arrayID, requestId, (k, v) => requestId);
            }
        }

        /// <summary>
        /// Expects an id stored by TriggerQuickSPL; the indexer throws if the id is not pending.
        /// The patch flags and off-axis defaults are set per tab before the arrays are stored on
        /// the request and serialized.
        /// </summary>
        public void Notify(string requestId)
        {

            var quickSplRequest = _requestIds[requestId];
            var arraysDTO = _arraySystemsService.Get3dSplArrays(quickSplRequest.SplArrayIds, quickSplRequest.ActiveTab);
            UpdateIsPatchesNeededFlag(arraysDTO, quickSplRequest.ActiveTab);
            ResetOffAxisAngleToDefault(arraysDTO, quickSplRequest.ActiveTab);

            quickSplRequest.NewAceArraysDto = arraysDTO; //Adding this for notifying LoadArrayOutputRecieved when Quick SPL response arrives
            if (arraysDTO.Arrays.Count > 0)
            {
                var arraySplAcousticsDTO = new QuickSPLData();
                arraySplAcousticsDTO.Planes = _arraySystemsService.GetSplPlanes(true, false, true);
                arraySplAcousticsDTO.ProjectData = _projectSettingsSnapshot.ProjectData;
                arraySplAcousticsDTO.Arrays = arraysDTO.Arrays;
                string serializedArraySplAcoustics = JsonConvert.SerializeObject(arraySplAcousticsDTO);
                // The timestamp is taken just before the mappings are updated and the data is
                // sent, so IsResponseStale compares send times, not trigger times.
                quickSplRequest.DateTime = DateTime.Now;
                UpdateArrayIDRequestIDCollection(arraysDTO, requestId);
                _aceCommunicator.SendQuickSplData(serializedArraySplAcoustics, requestId, OnQuickSPL);
                return;
            }
            // With no arrays nothing is sent, but post-processing still fires and the request
            // entry is removed from the pending map.
            _requestIds.TryRemove(requestId, out _);
            _predictionEvents.FirePostProcessing3dSpl(this, EventArgs.Empty);
        }

        /// <summary>
        /// For the coverage tab only, replaces the off-axis angles of each array and each cabinet
        /// with coverage-service defaults. At array level, the return value becomes OffAxis and the
        /// out value becomes OffAxisV. Each cabinet's default depends on its type and on the
        /// array's roll angle and horn orientation.
        /// </summary>
        private void ResetOffAxisAngleToDefault(NewAceArraysDto arraysDto, string activeTab)
        {
            if (activeTab == "coverage")
            {
                foreach (var arrayDto in arraysDto.Arrays)
                {
                    double offAngleRelativeHorizontal;
                    double offAngleRelativeVertical;
                    arrayDto.AceInput.OffAxis = _coverageService.GetArrayDefaultOffAxisAngle(arrayDto, out offAngleRelativeHorizontal);
                    arrayDto.AceInput.OffAxisV = offAngleRelativeHorizontal;
                    foreach (var unitRelative in arrayDto.AceInput.UnitsRelatives)
                    {
                        unitRelative.OffAxis = _coverageService.GetCabinetDefaultOffAxisAngle(unitRelative.Type, arrayDto.AceInput.RollAngle, arrayDto.AceInput.HornOrientation, out offAngleRelativeVertical);
                        unitRelative.OffAxisV = offAngleRelativeVertical;
                    }
                }
            }
        }

        /// <summary>
        /// quickspl clears IsPatchesNeeded and coverage sets it on every array; any other tab
        /// leaves the flags as the service returned them.
        /// </summary>
        private void UpdateIsPatchesNeededFlag(NewAceArraysDto arraysDto, string activeTab)
        {
            switch (activeTab)
            {
                case "quickspl":
                    foreach (var arrayDto in arraysDto.Arrays)
                    {
                        arrayDto.AceInput.IsPatchesNeeded = false;
                    }
                    break;
                case "coverage":
                    foreach (var arrayDto in arraysDto.Arrays)
                    {
                        arrayDto.AceInput.IsPatchesNeeded = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Stores the option in the coverage service, then fires an acoustic-changed action whose
        /// text carries the enum's integer value; for example, a value of 2 gives "Set Impact Point
        /// Option: 2".
        /// </summary>
        public void SetImpactPointsOption(CoverageOption value)
        {
            _coverageService.SetImpactPointsOption(value);
            string message = "Set Impact Point Option: " + ((int)value);
            _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs(message));
        }

        /// <summary>
        /// Finalizer that detaches the InitiateSPL handler attached in the constructor.
        /// </summary>
        ~QuickSPLHandler()
        {
            _predictionEvents.InitiateSPL -= OninitiateSPL;
        }
    }
}
