/*
 * Handles JSON requests that add, enable, update or remove probes on an array and drives an
 * asynchronous measurement calculation for them. TriggerMeasurementMode stores a ProbesRequest
 * under a new GUID in _requestIDs and asks the load-arrays notifier to call Notify with that id.
 * Notify then does one of three things: it answers from the local 2D store, sends the engine a
 * request through _aceCommunicator with OnProbesReceived as the callback, or drops the request and
 * resets limit indication. Every one of these paths, and the muted-or-hidden shortcut, ends by
 * firing 2D SPL post-processing with the request's undo/redo action name.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using PredictionDTO;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.FEResponse;
using PredictionDTO.Settings;
using PredictionDTO.Ucf;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Utilities;
using VenueSynthesisService.Interfaces;

namespace PredictionAPIHandler.Handlers
{
    /// <summary>
    /// Carries a pending measurement between TriggerMeasurementMode and the later callbacks. Notify
    /// fills Acoustic2DRequest.NewAceArraysDto, and OnProbesReceived writes the engine output into
    /// it. IsPanelSetting true makes Notify skip the stored-result lookup.
    /// </summary>
    public class ProbesRequest
    {
        public MarkersDTO Probes { get; set; }
        public Acoustic2DRequest Acoustic2DRequest { get; set; }
        public bool IsPanelSetting { get; set; }
    }
    /// <summary>
    /// Implements IArrayLoaderWatcher so that the load-arrays notifier can call Notify with the
    /// request id it was given in TriggerMeasurementMode.
    /// </summary>
    public class ProbesHandler : IProbesHandler, IArrayLoaderWatcher
    {
        private readonly IProbesService _probesService;
        private readonly ISolrozoManager _solrozoManager;
        private readonly PredictionSnapshots.Interfaces.IProjectSettingsSnapshot _projectSettingsSnapshot;
        private readonly IArraySystemsService _arraySystemsService;
        private readonly IPredictionEvents _predictionEvents;
        private readonly ISignallingEvents _signallingEvents;
        private readonly IAcoustic2DService _acoustic2DService;
        private readonly INewArrayLoaderService _newArrayLoaderService;
        private readonly INewArrayLoaderHandler _newArrayLoaderHandler;
        private readonly ILoadArraysNotifier _loadArraysNotifier;
        private readonly IAcoustics2DDataService _spl2DLocalRepo;
        private readonly IHeadroomService _headroomService;
        private readonly IAceCommunicator _aceCommunicator;
        /// <summary>
        /// The map is written from request handlers and read from loader and engine callbacks,
        /// which is why it is concurrent. Entries are removed in OnProbesReceived, or in Notify on
        /// the cache-hit and early-exit paths.
        /// </summary>
        private ConcurrentDictionary<string, ProbesRequest> _requestIDs = new ConcurrentDictionary<string, ProbesRequest>();

        public ProbesHandler(
            IProbesService probesService,
            ISolrozoManager solrozoManager,
            PredictionSnapshots.Interfaces.IProjectSettingsSnapshot projectSettingsSnapshot,
            IArraySystemsService arraySystemsService,
            IPredictionEvents predictionEvents,
            ISignallingEvents signallingEvents,
            IAcoustic2DService acoustic2DService,
            INewArrayLoaderService newArrayLoaderService,
            INewArrayLoaderHandler newArrayLoaderHandler,
            ILoadArraysNotifier loadArraysNotifier,
            IAcoustics2DDataService spl2DLocalRepo,
            IHeadroomService headroomService,
            IAceCommunicator aceCommunicator)
        {
            _probesService = probesService;
            _solrozoManager = solrozoManager;
            _projectSettingsSnapshot = projectSettingsSnapshot;
            _arraySystemsService = arraySystemsService;
            _predictionEvents = predictionEvents;
            _signallingEvents = signallingEvents;
            _acoustic2DService = acoustic2DService;
            _newArrayLoaderService = newArrayLoaderService;
            _newArrayLoaderHandler = newArrayLoaderHandler;
            _loadArraysNotifier = loadArraysNotifier;
            _spl2DLocalRepo = spl2DLocalRepo;
            _headroomService = headroomService;
            _aceCommunicator = aceCommunicator;
        }

        public void AddProbeRequest(string content)
        {
            try
            {
                var probesDTO = JsonConvert.DeserializeObject<MarkersDTO>(content);
                _probesService.AddProbeTransaction(probesDTO);
                // The acknowledgement goes out before any calculation, so the front end gets
                // SUCCESS even when the array is muted or the later engine call fails.
                var responseDTO = new ProbesResponseDTO(probesDTO, "prediction.geometry.addprobe", "SUCCESS", "");
                _solrozoManager.SendMessageAsync(responseDTO);
                // The action name uses only the first receiver, taking the segment after the first
                // '_'; for example "rec_3" gives "3". An ID with no '_' throws here, which is
                // caught and logged after the probe has already been added and acknowledged.
                string probeID = probesDTO.Receivers[0].ID.Split('_')[1];
                // Passing isPanelSetting true means Notify always asks the engine for this newly
                // added probe and never uses a stored result.
                TriggerMeasurementMode(probesDTO, new SPLEventArgs()
                {
                    Acoustic2DData = Acoustic2DData.ClearAll,
                    UndoRedoActionName = GetUserActionForAddProbe(probesDTO.SystemGroupArrayID, probeID)
                }, null, true);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the caller gets no signal of failure.
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        private string  GetUserActionForAddProbe(string systemGroupArrayID, string probeId)
        {
            return $"{_arraySystemsService.GetArrayNameFromId(systemGroupArrayID)}: Probe {probeId} added";
        }

        /// <summary>
        /// Toggles a single probe. The average receiver "rec_avg" only records an undo snapshot,
        /// because GetReceiversACE never sends it to the engine. Enabling a probe starts a
        /// calculation that skips the store. Disabling one starts no calculation and only refreshes
        /// or resets the limit indication for the probes that remain.
        /// </summary>
        public void EnableProbeRequest(string content)
        {
            try
            {
                MarkersDTO probesDTO = JsonConvert.DeserializeObject<MarkersDTO>(content);
                _probesService.EnableProbeTransaction(probesDTO);
                Receiver probe = probesDTO.Receivers[0];
                // The name is built once, before the branch, so the snapshot and the measurement
                // request share it. For "rec_avg" the probe part of the name becomes "avg".
                string UserAction = GetUserActionForEnableProbe(probesDTO.SystemGroupArrayID, probe);
                if (probe.ID.Equals("rec_avg"))
                {
                    CreateSnapshot(UserAction);
                    return;
                }
                if (probe.IsEnabled)
                {
                    TriggerMeasurementMode(probesDTO, new SPLEventArgs()
                    {
                        Acoustic2DData = Acoustic2DData.ClearAll,
                        UndoRedoActionName = UserAction
                    }, null, true);
                }
                else
                {
                    // The probes service has already applied the disable, so the probes read back
                    // from it decide between refresh and reset.
                    RefreshOrResetLimitIndication(probesDTO.SystemGroupArrayID);
                    CreateSnapshot(UserAction);
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Reads the stored probes back and keeps the enabled ones that are not "rec_avg". If any
        /// remain, it fires a refresh for the active 2D tab. Otherwise it resets "measurement"
        /// headroom, but only when the headroom service says a reset is required.
        /// </summary>
        private void RefreshOrResetLimitIndication(string systemGroupArrayId)
        {
            MarkersDTO probesOnAPArray = _probesService.GetProbes(systemGroupArrayId);
            List<ReceiverACE> receivers = GetReceiversACE(probesOnAPArray.Receivers);
            if (receivers.Count != 0)
            {
                LimitIndicationEventArgs eventArgs = new()
                {
                    ActiveSplPanel = AcousticStateSettings.TwoDActiveTab,
                    SystemGroupArrayIds = new List<String>() { systemGroupArrayId }
                };
                _predictionEvents.FireRefreshLimitIndication(this, eventArgs);
            }
            else
            {
                ResetLimitIndicationConditionaly(systemGroupArrayId);
            }
        }

        /// <summary>
        /// For example, "rec_2" with IsEnabled false gives "&lt;array name&gt;: Probe 2 disabled",
        /// where the array name is looked up from the ID.
        /// </summary>
        private string GetUserActionForEnableProbe(string systemGroupArrayID, Receiver probe)
        {
            string probeID = probe.ID.Split('_')[1];
            string action = probe.IsEnabled ? "enabled" : "disabled";
            return $"{_arraySystemsService.GetArrayNameFromId(systemGroupArrayID)}: Probe {probeID} {action}";
        }

        /// <summary>
        /// Removes every probe on the array and starts no calculation. The limit indication is
        /// reset only when the headroom service asks for it, and the acoustic-changed event then
        /// records the undo step.
        /// </summary>
        public void RemoveAllProbesOnArrayRequest(string systemGroupArrayId)
        {
            try
            {
                _probesService.RemoveAllProbesOnArrayTransaction(new List<string> { systemGroupArrayId }, isApiCall: true);
                ResetLimitIndicationConditionaly(systemGroupArrayId);
                _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs(GetUserActionForRemoveAllProbes(systemGroupArrayId)));
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        private string GetUserActionForRemoveAllProbes(string systemGroupArrayId)
        {
            return $"{_arraySystemsService.GetArrayNameFromId(systemGroupArrayId)}: Probes deleted";
        }

        public void RemoveProbeRequest(string content)
        {
            try
            {
                MarkersDTO probesDTO = JsonConvert.DeserializeObject<MarkersDTO>(content);
                // The action name is taken before the removal transaction and needs only the array
                // ID, not the removed probe.
                string userAction = GetUserActionForRemoveProbe(probesDTO.SystemGroupArrayID);
                _probesService.RemoveProbeTransaction(probesDTO);
                // Runs after the removal, so that only the probes that remain decide between a
                // refresh and a reset.
                RefreshOrResetLimitIndication(probesDTO.SystemGroupArrayID);
                _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs(userAction));
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        private string GetUserActionForRemoveProbe(string systemGroupArrayID)
        {
            return $"{_arraySystemsService.GetArrayNameFromId(systemGroupArrayID)}: Probe removed";
        }

        public void UpdateProbeRequest(string content)
        {
            try
            {
                var probesDTO = JsonConvert.DeserializeObject<MarkersDTO>(content);
                _probesService.UpdateProbeTransaction(probesDTO);
                // An update, like an add, skips the stored result and always recalculates.
                TriggerMeasurementMode(probesDTO, new SPLEventArgs()
                {
                    Acoustic2DData = Acoustic2DData.ClearAll,
                    UndoRedoActionName = GetUserActionForUpdateProbe(probesDTO.SystemGroupArrayID)
                }, null, true);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        private string GetUserActionForUpdateProbe(string systemGroupArrayID)
        {
            return $"{_arraySystemsService.GetArrayNameFromId(systemGroupArrayID)}: Probe updated";
        }

        /// <summary>
        /// The request is queued only when the array is neither muted nor hidden. When it is muted
        /// or hidden, the method conditionally resets limit indication and fires post-processing
        /// immediately, so a post-processing event still fires without a calculation.
        /// </summary>
        public void TriggerMeasurementMode(MarkersDTO probesDTO, SPLEventArgs splEventArgs, Spl2dPostprocessing spl2DPostprocessing, bool isPanelSetting = false)
        {
            if (!_arraySystemsService.IsArrayMutedOrHidden(probesDTO.SystemGroupArrayID))
            {
                // Each call gets its own GUID key, so two requests for the same array don't
                // overwrite each other in the map.
                string requestId = Guid.NewGuid().ToString();
                // Notify looks the entry up by this key, so the entry is stored before the
                // notifier is asked to call back.
                _requestIDs[requestId] = new ProbesRequest()
                {
                    Probes = probesDTO,
                    Acoustic2DRequest = new Acoustic2DRequest()
                    {
                        SystemGroupArrayId = probesDTO.SystemGroupArrayID,
                        Acoustic2DData = splEventArgs.Acoustic2DData,
                        PropertyRequestId = splEventArgs.PropertyRequestId,
                        UndoRedoActionName = splEventArgs.UndoRedoActionName,
                        IsSplActiveTabChanged = splEventArgs.IsSplActiveTabChanged,
                        Spl2DPostprocessing = spl2DPostprocessing
                    },
                    IsPanelSetting = isPanelSetting
                };
                // Completion arrives via Notify(requestId) on this watcher.
                _loadArraysNotifier.NotifyWhenReady(requestId, new LoadArrayWatcher()
                {
                    Sender = this,
                    SystemGroupArrayIds = new List<string>() { probesDTO.SystemGroupArrayID }
                });
               
            }
            else
            {
                ResetLimitIndicationConditionaly(probesDTO.SystemGroupArrayID);
                _predictionEvents.FirePostProcessing2dSpl(this, new Spl2dPostprocessingEventArgs()
                {
                    Spl2DPostprocessing = spl2DPostprocessing,
                    UserAction = splEventArgs.UndoRedoActionName
                });
            }
        }

        /// <summary>
        /// Called back with the id stored by TriggerMeasurementMode. It loads the array data
        /// locally and attaches it to the request, then chooses one of three ways to answer. The
        /// entry is removed here on the cache-hit and nothing-to-compute paths, but it stays in the
        /// map while an engine request is outstanding.
        /// </summary>
        public void Notify(string requestId)
        {
            try
            {
                // The indexer throws for an id that is not pending; the exception is caught and
                // logged below.
                ProbesRequest probesRequest = _requestIDs[requestId];
                string systemGroupArrayId = probesRequest.Probes.SystemGroupArrayID;
                List<ReceiverACE> receivers = GetReceiversACE(probesRequest.Probes.Receivers);
                NewAceArraysDto arrysDto = _newArrayLoaderService.GetArraysDataFromLocal(new List<string> { systemGroupArrayId });
                probesRequest.Acoustic2DRequest.NewAceArraysDto = arrysDto;
                ProjectSettingsACE projectSettingsACE = _projectSettingsSnapshot.ProjectData;
                string userAction = probesRequest.Acoustic2DRequest.UndoRedoActionName;

                // A calculation needs at least one locally loaded array, project settings, and one
                // or more enabled probes other than "rec_avg". For example, if every probe on the
                // array is disabled, receivers is empty and control goes to the reset branch.
                if (arrysDto.Arrays.Count > 0 && projectSettingsACE != null && receivers.Count > 0)
                {
                    if (!probesRequest.IsPanelSetting)
                    {

                        // On a cache hit the stored result is sent without an engine round-trip,
                        // and post-processing fires here instead of in OnProbesReceived.
                        if (_spl2DLocalRepo.TryGetProbesData(systemGroupArrayId, receivers.Select(x => x.ID), out ProbesACEResponse probesACEResponse))
                        {
                            SendProbesResponse(probesACEResponse, "SUCCESS");
                            _predictionEvents.FireRefreshLimitIndication(this, new LimitIndicationEventArgs()
                            {
                                ActiveSplPanel = AcousticStateSettings.TwoDActiveTab,
                                SystemGroupArrayIds = new List<String>() { systemGroupArrayId }
                            });
                            _requestIDs.TryRemove(requestId, out _);
                            _predictionEvents.FirePostProcessing2dSpl(this, new Spl2dPostprocessingEventArgs()
                            {
                                Spl2DPostprocessing = probesRequest.Acoustic2DRequest.Spl2DPostprocessing,
                                UserAction = userAction
                            });
                            return;
                        }
                    }
                    // The request id travels with the engine call, and its map entry is left for
                    // OnProbesReceived to claim.
                    SendDataToAce(arrysDto, projectSettingsACE, receivers, requestId);

                }
                else
                {
                    // Nothing can be computed, so the entry is dropped. A changed SPL tab forces a
                    // reset of "measurement" limit indication. Otherwise the reset happens only
                    // when the headroom service requires it.
                    _requestIDs.TryRemove(requestId, out _);
                    if (probesRequest.Acoustic2DRequest.IsSplActiveTabChanged)
                    {
                        _newArrayLoaderHandler.ResetLimitIndication(new List<string>() { systemGroupArrayId }, "measurement");
                    }
                    else
                    {
                        ResetLimitIndicationConditionaly(systemGroupArrayId);
                    }

                    _predictionEvents.FirePostProcessing2dSpl(this, new Spl2dPostprocessingEventArgs()
                    {
                        Spl2DPostprocessing = probesRequest.Acoustic2DRequest.Spl2DPostprocessing,
                        UserAction = probesRequest.Acoustic2DRequest.UndoRedoActionName
                    });
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        private void ResetLimitIndicationConditionaly(string systemGroupArrayId)
        {
            if (_headroomService.IsResetHeadroomRequired("measurement", systemGroupArrayId))
            {
                _newArrayLoaderHandler.ResetLimitIndication(new List<string>() { systemGroupArrayId }, "measurement");
            }
        }

        /// <summary>
        /// A null or empty action name skips the acoustic-changed event, so no undo snapshot is
        /// recorded.
        /// </summary>
        private void CreateSnapshot(string action)
        {
            if (!string.IsNullOrEmpty(action))
            {
                _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs(action));
            }
        }

        /// <summary>
        /// Builds the engine input with ClearAll and IsProbesDataNeeded set to true and serializes
        /// it to JSON. It passes the request id, which lets OnProbesReceived match the reply to its
        /// pending entry.
        /// </summary>
        private void SendDataToAce(NewAceArraysDto arraysDto, ProjectSettingsACE projectSettingsACE, List<ReceiverACE> receiversACE, string requestId)
        {
            ProbesInputACE probesInputACE = new ProbesInputACE()
            {
                Arrays = arraysDto.Arrays,
                ProjectData = projectSettingsACE,
                Acoustic2DData = Acoustic2DData.ClearAll,
                IsProbesDataNeeded = true,
                Receivers = receiversACE,
            };
            string ProbesInput = JsonConvert.SerializeObject(probesInputACE);            
            _aceCommunicator.SendProbesData(ProbesInput, requestId, OnProbesReceived);
        }

        // Delegate to receive data from ACE
        private void OnProbesReceived(ACEDataStructure aceDataStructure)
        {
            ProbesRequest probesRequest;
            string requestId = aceDataStructure.RequestID;
           
            // TryRemove both claims the entry and ensures that each reply is processed at most
            // once. A reply whose id is not pending is ignored, and so is one whose operation type
            // is not "MeasurementMode".
            if (_requestIDs.TryRemove(requestId, out probesRequest) && aceDataStructure.OperationType.Equals("MeasurementMode"))
            {
                // The status starts as FAILURE and becomes SUCCESS only when the engine status
                // reads "SUCCESS" and parsing gets that far. A later exception sets it back to
                // FAILURE.
                string status = "FAILURE";
                string StatusMessage = string.Empty;
                NewProbesAceResponse newProbesACEResponse = null;
                try
                {
                    if (aceDataStructure.Status.ToString().Equals("SUCCESS"))
                    {
                        status = "SUCCESS";
                        string jsonString = aceDataStructure.Data;
                        newProbesACEResponse = JsonConvert.DeserializeObject<NewProbesAceResponse>(jsonString);
                        // Stores the engine output on this array's entry in the DTO attached by
                        // Notify, so that the load-array event below carries it. If Find returns
                        // null, the assignment throws and is caught. newProbesACEResponse is
                        // already set at that point, so the block below still runs, but with
                        // status FAILURE.
                        var arrayDto = probesRequest.Acoustic2DRequest.NewAceArraysDto.Arrays.Find(x => x.Id == probesRequest.Acoustic2DRequest.SystemGroupArrayId);
                        arrayDto.AceOutput = newProbesACEResponse.NewLoadArraysAceOutput;
                    }
                }
                catch (Exception ex)
                {
                    status = "FAILURE";
                    StatusMessage = ex.Message;
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
                // A null response means the engine did not report success or its data failed to
                // parse; in that case only post-processing fires.
                if (newProbesACEResponse != null)
                {
                    if (newProbesACEResponse.ProbesACEResponse != null)
                    {
                        // The probe results are sent to the front end, then stored under the array
                        // id; Notify reads this store for later non-panel requests.
                        SendProbesResponse(newProbesACEResponse.ProbesACEResponse, status);
                        _spl2DLocalRepo.AddUpdateProbesData(probesRequest.Acoustic2DRequest.SystemGroupArrayId, newProbesACEResponse.ProbesACEResponse);
                    }

                    // StatusMessage comes from the engine reply, not from any exception caught
                    // above.
                    _predictionEvents.OnLoadArrayOutputReceived(this, new LoadArraysResponseEventArgs()
                    {
                        NewAceArraysDto = probesRequest.Acoustic2DRequest.NewAceArraysDto,
                        UndoRedoActionName = string.Empty,
                        Status = status,
                        StatusMessage = aceDataStructure.StatusMessage
                    });
                    _headroomService.UpdateHeadroomData(AcousticStateSettings.TwoDActiveTab, new List<NewLoadArraysAceOutput>() {
                   newProbesACEResponse.NewLoadArraysAceOutput });
                }
                // Post-processing fires for every reply that claimed an entry, whether it
                // succeeded or failed.
                _predictionEvents.FirePostProcessing2dSpl(this, new Spl2dPostprocessingEventArgs()
                {
                    Spl2DPostprocessing = probesRequest.Acoustic2DRequest.Spl2DPostprocessing,
                    UserAction = probesRequest.Acoustic2DRequest.UndoRedoActionName
                });

            }
        }

        /// <summary>
        /// Sends the engine probe results to the front end under the topic
        /// "prediction.geometry.probesdata".
        /// </summary>
        private void SendProbesResponse(ProbesACEResponse probesACEResponse, string status)
        {
            var probesResponseDTO = new ProbesACEResponseDTO(probesACEResponse, "prediction.geometry.probesdata", status, "");
            _solrozoManager.SendMessageAsync(probesResponseDTO);
        }

        /// <summary>
        /// Stores the 2D response in the service's per-array collection, replacing any entry for
        /// the same array id. Nothing is stored when the response has no 2D part.
        /// </summary>
        private void UpdateArrayIdPlanes2dCollection(ProbesRequest probesRequest, NewProbesAceResponse newProbesACEResponse)
        {
            if (newProbesACEResponse.Acoustic2DAceResponse != null)
            {
                if (_acoustic2DService.ArrayIdPlanes2dCollection.ContainsKey(probesRequest.Acoustic2DRequest.SystemGroupArrayId))
                {
                    _acoustic2DService.ArrayIdPlanes2dCollection[probesRequest.Acoustic2DRequest.SystemGroupArrayId] = newProbesACEResponse.Acoustic2DAceResponse;
                }
                else
                {
                    _acoustic2DService.ArrayIdPlanes2dCollection.Add(probesRequest.Acoustic2DRequest.SystemGroupArrayId, newProbesACEResponse.Acoustic2DAceResponse);
                }
            }
        }

        /// <summary>
        /// Keeps only enabled probes other than "rec_avg" and copies their ID, ImpX, ImpY and ImpZ.
        /// An empty input gives an empty list. The count of the result decides whether Notify
        /// computes and whether the limit indication is refreshed or reset.
        /// </summary>
        private List<ReceiverACE> GetReceiversACE(List<Receiver> receivers)
        {
            //remove disabled probes from the list
            List<ReceiverACE> receiversACE = new List<ReceiverACE>();
            foreach (Receiver probe in receivers)
            {
                if (probe.IsEnabled && probe.ID != "rec_avg")
                    receiversACE.Add(new ReceiverACE()
                    {
                        ID = probe.ID,
                        ImpX = probe.ImpX,
                        ImpY = probe.ImpY,
                        ImpZ = probe.ImpZ
                    });
            }

            return receiversACE;
        }

        /// <summary>
        /// Waits up to FIVE_SECONDS_TIMEOUT for RemoveProbesSignal so that probe removals still in
        /// progress show in the probes read below. On timeout it logs an error and carries on with
        /// whatever probes are stored.
        /// </summary>
        public void SendProbesAndTriggerMeasurementMode(string systemGroupArrayId, SPLEventArgs splEventArgs, Spl2dPostprocessing spl2DPostprocessing)
        {
            if(!_signallingEvents.RemoveProbesSignal.WaitOne(PredictionConstants.FIVE_SECONDS_TIMEOUT))
            {
                PredictionLogger.Error("You may have dangling probes seen, as the probes were not deleted within timeout of 5 seconds");
            }

            MarkersDTO probesDTO = _probesService.GetProbes(systemGroupArrayId);

            // The probe list goes to the front end only when the SPL data concerns hit receivers
            // or the active SPL tab changed.
            if (splEventArgs.Acoustic2DData == Acoustic2DData.ReceiversHit || splEventArgs.IsSplActiveTabChanged)
            {
                SendProbesData(probesDTO);
            }

            // isPanelSetting false allows Notify to answer from a stored result.
            TriggerMeasurementMode(probesDTO, splEventArgs, spl2DPostprocessing, false);
        }

        private void SendProbesData(MarkersDTO probesDTO)
        {
            ProbesResponseDTO probesResponseDTO = new ProbesResponseDTO(probesDTO, "prediction.geometry.getprobes", "SUCCESS", "");
            _solrozoManager.SendMessageAsync(probesResponseDTO);
        }

        /// <summary>
        /// Removes the probes on the off-axis plane, excluding "rec_avg", and does nothing when
        /// there are none. The limit indication is refreshed or reset only when the caller asks.
        /// </summary>
        public void RemoveOffAxisProbes(string systemGroupArrayId, bool refreshLimitIndication)
        {

            MarkersDTO probesDTO = _probesService.GetProbes(systemGroupArrayId);
            List<Receiver> receivers = probesDTO.Receivers.Where(x => x.IsProbeBelongsToOffAxisPlane && x.ID != "rec_avg").ToList();

            if (receivers.Count > 0)
            {

                MarkersDTO offAxisProbesDTO = new MarkersDTO()
                {
                    SystemGroupArrayID = systemGroupArrayId,
                    Receivers = receivers
                };
                _probesService.RemoveProbeTransaction(offAxisProbesDTO);
                if (refreshLimitIndication)
                {
                    RefreshOrResetLimitIndication(systemGroupArrayId);
                }
            }
        }

        /// <summary>
        /// Removes the off-axis probes whose side differs from isOffAxisPositive, which keeps those
        /// on the requested side. For example, true removes the probes with IsOffAxisPositive
        /// false. Whenever any probe is removed, the limit indication is refreshed or reset.
        /// </summary>
        public void RemoveOffAxisProbesByDirection(string systemGroupArrayId, bool isOffAxisPositive)
        {
            MarkersDTO probesDTO = _probesService.GetProbes(systemGroupArrayId);
            List<Receiver> receivers = probesDTO.Receivers.Where(x => x.IsProbeBelongsToOffAxisPlane && x.IsOffAxisPositive != isOffAxisPositive && x.ID != "rec_avg").ToList();
            if (receivers.Count > 0)
            {

                MarkersDTO offAxisProbesDTO = new MarkersDTO()
                {
                    SystemGroupArrayID = systemGroupArrayId,
                    Receivers = receivers
                };
                _probesService.RemoveProbeTransaction(offAxisProbesDTO);
                RefreshOrResetLimitIndication(systemGroupArrayId);
            }
        }
    }
}
