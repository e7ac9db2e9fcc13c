/*
 * Runs SPL-versus-distance calculations for one array at a time, with a pending request kept in
 * _requestIds between steps. TriggerSplvsDistance stores a request under a new id and registers a
 * watcher. The load-arrays notifier then calls Notify with that id. Notify answers from cached
 * results, clears limit indication when no individual frequencies remain, or serializes array,
 * project and 2D plane data to the engine with OnSplvsDistance as the callback. A matched engine
 * reply updates the front end, the cache and headroom, and fires the 2D post-processing event, as
 * the non-engine paths of Notify do.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using PredictionDTO;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.FEResponse;
using PredictionDTO.Settings;
using PredictionDTO.Ucf;
using PredictionSnapshots.Interfaces;
using System.Collections.Concurrent;
using System.Reflection;
using Utilities;
using VenueSynthesisService.Interfaces;

namespace PredictionAPIHandler.Handlers
{
    /// <summary>
    /// Implements IArrayLoaderWatcher so that a LoadArrayWatcher whose Sender is this handler can
    /// have Notify called back with the request id once the listed arrays are ready.
    /// </summary>
    public class SplvsDistanceHandler : ISplvsDistanceHandler, IArrayLoaderWatcher
    {
        /// <summary>
        /// Pending requests keyed by a fresh GUID string. An entry is added in TriggerSplvsDistance
        /// and removed when the engine reply for that id arrives, or in Notify when the request
        /// is answered from the cache or ends with no engine call.
        /// </summary>
        private readonly ConcurrentDictionary<string, SplodRequest> _requestIds = [];
        private readonly IProjectSettingsSnapshot _projectSettingsSnapshot;
        private readonly ISolrozoManager _solrozoManager;
        private readonly IArraySystemsService _arraySystemsService;
        private readonly ISPLvsDistanceService _splvsDistanceService;
        private readonly IPredictionEvents _predictionEvents;
        private readonly IAcoustic2DService _acoustic2DService;
        private readonly INewArrayLoaderService _newArrayLoaderService;
        private readonly ILoadArraysNotifier _loadArraysNotifier;
        private readonly IAcoustics2DDataService _acoustics2DDataService;
        private readonly IHeadroomService _headroomService;
        private readonly INewArrayLoaderHandler _newArrayLoaderHandler;
        private readonly ISignallingEvents _signallingEvents;
        private readonly IAceCommunicator _aceCommunicator;

        public SplvsDistanceHandler(
            IProjectSettingsSnapshot projectSettingsSnapshot,
            ISolrozoManager solrozoManager,
            IArraySystemsService arraySystemsService,
            ISPLvsDistanceService splvsDistanceService,
            IPredictionEvents predictionEvents,
            IAcoustic2DService acoustic2DService,
            INewArrayLoaderService newArrayLoaderService,
            ILoadArraysNotifier loadArraysNotifier,
            IAcoustics2DDataService spl2DLocalRepo,
            IHeadroomService headroomService,
            INewArrayLoaderHandler newArrayLoaderHandler,
            ISignallingEvents signallingEvents,
            IAceCommunicator aceCommunicator)
        {
            _projectSettingsSnapshot = projectSettingsSnapshot;
            _solrozoManager = solrozoManager;
            _arraySystemsService = arraySystemsService;
            _splvsDistanceService = splvsDistanceService;
            _predictionEvents = predictionEvents;
            _acoustic2DService = acoustic2DService;
            _newArrayLoaderService = newArrayLoaderService;
            _loadArraysNotifier = loadArraysNotifier;
            // The spl2DLocalRepo argument is the source of both cached SPLOD results and their
            // clearing.
            _acoustics2DDataService = spl2DLocalRepo;
            _headroomService = headroomService;
            _newArrayLoaderHandler = newArrayLoaderHandler;
            _signallingEvents = signallingEvents;
            _aceCommunicator = aceCommunicator;
        }

        /// <summary>
        /// For an unmuted, visible array the engine work is deferred until the notifier calls
        /// Notify. For a muted or hidden array nothing is computed, stale limit indication is
        /// cleared, and post-processing fires at once so the caller still gets its completion
        /// event.
        /// </summary>
        public void TriggerSplvsDistance(string systemGroupArrayId, SPLEventArgs splEventArgs, Spl2dPostprocessing? spl2DPostprocessing, bool isPanelSetting = false)
        {
            bool isMutedOrHidden = _arraySystemsService.IsArrayMutedOrHidden(systemGroupArrayId);
            if (!isMutedOrHidden)
            {
                // Waits up to the five-second timeout for the snapshot signal. On timeout it only
                // logs and the request still goes ahead, so the planes sent may lag behind.
                if (!_signallingEvents.GcfSnapshotSignal.WaitOne(PredictionConstants.FIVE_SECONDS_TIMEOUT))
                {
                    PredictionLogger.Error("GcfSnapshot is not ready. The Planes data sent to ACE may not be correct with SPLoverDist request");
                }

                // Each call gets its own id, so two triggers for the same array create two
                // independent pending entries.
                string requestId = Guid.NewGuid().ToString();
                // Everything OnSplvsDistance later needs is captured here, including the undo
                // action name and post-processing settings that are echoed in the final event.
                _requestIds[requestId] = new SplodRequest()
                {
                    Acoustic2DRequest = new Acoustic2DRequest()
                    {
                        SystemGroupArrayId = systemGroupArrayId,
                        Acoustic2DData = splEventArgs.Acoustic2DData,
                        PropertyRequestId = splEventArgs.PropertyRequestId,
                        UndoRedoActionName = splEventArgs.UndoRedoActionName,
                        Spl2DPostprocessing = spl2DPostprocessing,
                    },
                    IsPanelSetting = isPanelSetting
                };

                // The watcher lists only this array, so readiness of other arrays does not hold
                // this request back.
                LoadArrayWatcher loadArrayWatcher = new LoadArrayWatcher() { Sender = this, SystemGroupArrayIds = new List<string>() { systemGroupArrayId } };
                _loadArraysNotifier.NotifyWhenReady(requestId, loadArrayWatcher);
            }
            else
            {
                // A muted or hidden array gets no new result, so any headroom limit indication it
                // still shows would otherwise stay on screen.
                ResetLimitIndication(systemGroupArrayId);
                Spl2dPostprocessingEventArgs eventArgs = new()
                {
                    Spl2DPostprocessing = spl2DPostprocessing,
                    UserAction = splEventArgs.UndoRedoActionName
                };

                _predictionEvents.FirePostProcessing2dSpl(this, eventArgs);
            }
        }

        /// <summary>
        /// Both the check and the reset use the same panel key chosen from the frequency type.
        /// Individual frequency maps to the individual key, and any other value maps to the
        /// frequency-range key. Nothing happens unless the headroom service reports that a reset is
        /// needed.
        /// </summary>
        private void ResetLimitIndication(string systemGroupArrayId)
        {
            int frequencyType = _splvsDistanceService.GetFrequencyType(systemGroupArrayId);
            bool resetRequired = IsResetLimitIndicationRequired(frequencyType, systemGroupArrayId);
            if (resetRequired)
            {
                //Remove the limit indicaiton data by sending a no-acoustic request to ace
                var dto = _newArrayLoaderService.GetArraysDataFromLocal(new List<string>() { systemGroupArrayId });
                // The reload comes first and the headroom data is cleared after it, for the one
                // array only.
                _newArrayLoaderHandler.LoadArray(dto, string.Empty, false);
                if (frequencyType == (int)SPLvsDistanceFrequencyType.InduvidualFrequency)
                {
                    _headroomService.ResetHeadroomData(PredictionConstants.SplodIndividualFrequncy, [systemGroupArrayId]);
                }
                else
                {
                    _headroomService.ResetHeadroomData(PredictionConstants.SplodFrequencyRange, [systemGroupArrayId]);
                }
            }
        }

        /// <summary>
        /// Returns the headroom service's answer for the panel that matches the frequency type.
        /// Values other than individual frequency are treated as frequency range.
        /// </summary>
        private bool IsResetLimitIndicationRequired(int frequencyType, string systemGroupArrayId)
        {
            bool resetRequired = false;
            if (frequencyType == (int)SPLvsDistanceFrequencyType.InduvidualFrequency)
            {
                resetRequired = _headroomService.IsResetHeadroomRequired(PredictionConstants.SplodIndividualFrequncy, systemGroupArrayId);
            }
            else
            {
                resetRequired = _headroomService.IsResetHeadroomRequired(PredictionConstants.SplodFrequencyRange, systemGroupArrayId);
            }

            return resetRequired;
        }

        /// <summary>
        /// The id must still be pending: the dictionary indexer throws KeyNotFoundException for an
        /// id that was never added or has already been removed.
        /// </summary>
        public void Notify(string requestId)
        {
            var splOdRequest = _requestIds[requestId];
            var systemGroupArrayId = splOdRequest.Acoustic2DRequest.SystemGroupArrayId;
            // The out list of individual frequencies is stored on the request. Later its null or
            // non-null state selects range or individual mode for the cache and headroom updates,
            // and its entries supply ids in FillFrequencyIds.
            var splvsDistanceAceInput = _splvsDistanceService.GetAceInput(systemGroupArrayId, out List<SplodFrequency>? splOdFrequencies);
            // This is true only in individual mode with an empty list. For example, individual
            // mode with 0 frequencies gives true, while range mode gives false whatever the count.
            var areAllFrequenciesDeleted = splvsDistanceAceInput.FrequencyType == (double)SPLvsDistanceFrequencyType.InduvidualFrequency
                                                && splvsDistanceAceInput.Frequencies.Count == 0;
            // These are planes from an earlier 2D calculation for this array. If the array has
            // none, the value stays null and the engine is not called below.
            _acoustic2DService.ArrayIdPlanes2dCollection.TryGetValue(systemGroupArrayId, out Acoustic2DAceResponse? acoustic2DPlaneFromAces);
            var arraysDto = _newArrayLoaderService.GetArraysDataFromLocal(new List<string>() { systemGroupArrayId });
            // The DTO is kept on the request so that OnSplvsDistance attaches the engine output to
            // these same array objects and forwards them.
            splOdRequest.Acoustic2DRequest.NewAceArraysDto = arraysDto;
            splOdRequest.SplodFrequencies = splOdFrequencies;
            var projectSettingsACE = _projectSettingsSnapshot.ProjectData;

            // The engine or cache is used only when local array data exists, project settings are
            // loaded and frequencies remain. Otherwise control falls through to cleanup and
            // post-processing.
            if (arraysDto.Arrays.Count > 0 && projectSettingsACE != null && !areAllFrequenciesDeleted)
            {
                // A null response or a null Planes2D makes this comparison false, so without
                // planes no result is produced.
                if (acoustic2DPlaneFromAces?.Planes2D?.Count > 0)
                {
                    // A cached result for the current mode is replayed to the front end, and the
                    // limit indication is refreshed instead of recomputed. ClearSplodCache empties
                    // this cache when settings are saved without a mode change, which forces the
                    // engine branch.
                    if (splvsDistanceAceInput.FrequencyType == (double)SPLvsDistanceFrequencyType.InduvidualFrequency && _acoustics2DDataService.TryGetSPLODIndFrequencies(systemGroupArrayId, out SplOdResponseToFE splOdResponseToFE))
                    {
                        SendSplodResposne(splOdResponseToFE, AceStatus.SUCCESS.ToString());
                        _predictionEvents.FireRefreshLimitIndication(this, new LimitIndicationEventArgs()
                        {
                            ActiveSplPanel = PredictionConstants.SplodIndividualFrequncy,
                            SystemGroupArrayIds = new List<string>() { systemGroupArrayId }
                        });
                    }
                    else if (splvsDistanceAceInput.FrequencyType == (double)SPLvsDistanceFrequencyType.FrequencyRange && _acoustics2DDataService.TryGetSPLODFreqRangeData(systemGroupArrayId, out SplOdResponseToFE splOdFrequencyRangeResponse))
                    {
                        SendSplodResposne(splOdFrequencyRangeResponse, AceStatus.SUCCESS.ToString());
                        _predictionEvents.FireRefreshLimitIndication(this, new LimitIndicationEventArgs()
                        {
                            ActiveSplPanel = PredictionConstants.SplodFrequencyRange,
                            SystemGroupArrayIds = new List<string>() { systemGroupArrayId }
                        });
                    }
                    else
                    {
                        // On a cache miss the entry stays in _requestIds. Returning here is what
                        // lets OnSplvsDistance find it when the reply arrives.
                        SendDataToAce(arraysDto, projectSettingsACE, splvsDistanceAceInput, acoustic2DPlaneFromAces, requestId);
                        return;
                    }

                    // The cached branches continue to the post-processing event below, which also
                    // takes the undo snapshot; the engine branch returns and defers
                    // post-processing to OnSplvsDistance.
                }
            }

            // Runs whether or not the block above ran. It mirrors ResetLimitIndication but is
            // fixed to the individual-frequency key, because only that mode can have every
            // frequency deleted.
            if (areAllFrequenciesDeleted)
            {
                if (IsResetLimitIndicationRequired((int)SPLvsDistanceFrequencyType.InduvidualFrequency,systemGroupArrayId))
                {
                    var dto = _newArrayLoaderService.GetArraysDataFromLocal(new List<string>() { systemGroupArrayId });
                    _newArrayLoaderHandler.LoadArray(dto, string.Empty, false);
                    _headroomService.ResetHeadroomData(PredictionConstants.SplodIndividualFrequncy, [systemGroupArrayId]);
                }
            }

            // TryRemove is used because reaching here means no engine reply will ever arrive to
            // remove the entry.
            _requestIds.TryRemove(requestId, out _);
            _predictionEvents.FirePostProcessing2dSpl(this, new Spl2dPostprocessingEventArgs()
            {
                Spl2DPostprocessing = splOdRequest.Acoustic2DRequest.Spl2DPostprocessing,
                UserAction = splOdRequest.Acoustic2DRequest.UndoRedoActionName
            });
        }

        /// <summary>
        /// Called only from Notify after Planes2D.Count &gt; 0 was checked, so
        /// acoustic2DAceResponse is non-null here. NoRedraw and IsSplOdNeeded = true go into the
        /// payload alongside the SPLOD input.
        /// </summary>
        private void SendDataToAce(NewAceArraysDto arraysDto, ProjectSettingsACE projectSettingsACE, SPLvsDistanceAceInput splvsDistanceAceInput, Acoustic2DAceResponse? acoustic2DAceResponse, string requestId)
        {
            var splvsDistanceData = new SplvsDistanceData
            {
                Arrays = arraysDto.Arrays,
                ProjectData = projectSettingsACE,
                Acoustic2DData = Acoustic2DData.NoRedraw,
                IsSplOdNeeded = true,
                SPLvsDistanceAceInput = splvsDistanceAceInput,
                Planes2D = acoustic2DAceResponse.Planes2D,
                Planes2DOffAxisPositive = acoustic2DAceResponse.Planes2DOffAxisPositive,
                Planes2DOffAxisNegative = acoustic2DAceResponse.Planes2DOffAxisNegative
            };

            // Newtonsoft serializes the payload, so the JsonProperty attribute on
            // SplvsDistanceData sets the key name of the SPLOD input.
            var loadArraysRequest = JsonConvert.SerializeObject(splvsDistanceData);
            // The request id travels with the data and comes back as RequestID, which is how
            // OnSplvsDistance pairs the reply with its pending entry.
            _aceCommunicator.SendSplvsDistanceData(loadArraysRequest, requestId, OnSplvsDistance);
        }

        /// <summary>
        /// TryRemove succeeds for only one caller per id, so each request is processed at most once
        /// and replies with unknown ids are ignored. An entry whose reply has a different operation
        /// type is removed but produces no event.
        /// </summary>
        private void OnSplvsDistance(ACEDataStructure aceDataStructure)
        {
            var requestId = aceDataStructure.RequestID;
            if (_requestIds.TryRemove(requestId, out SplodRequest splodRequest))
            {
                if (aceDataStructure.OperationType.Equals("SPLoverDist"))
                {
                    // Status starts as FAILURE and becomes SUCCESS only when the engine status
                    // text equals SUCCESS.
                    var status = AceStatus.FAILURE.ToString();
                    var message = string.Empty;
                    NewSplOdAceResponse? newSplOdAceResponse = null;
                    SplOdResponseToFE? splOdResponseToFE = null;
                    try
                    {
                        if (aceDataStructure.Status.ToString().Equals(AceStatus.SUCCESS.ToString()))
                        {
                            status = AceStatus.SUCCESS.ToString();
                            var data = aceDataStructure.Data;
                            newSplOdAceResponse = JsonConvert.DeserializeObject<NewSplOdAceResponse>(data);
                            splOdResponseToFE = new SplOdResponseToFE
                            {
                                SplOdAceResponse = newSplOdAceResponse.SplOdAceResponse,
                                SplOdAceResponseOffAxisPositive = newSplOdAceResponse.SplOdAceResponseOffAxisPositive,
                                SplOdAceResponseOffAxisNegative = newSplOdAceResponse.SplOdAceResponseOffAxisNegative
                            };

                            // Frequency ids are filled in before the result is sent or cached, so
                            // both carry the ids of the requested frequencies.
                            FillFrequencyIds(splOdResponseToFE, splodRequest.SplodFrequencies);
                            // The output is written onto the array object held in the DTO captured
                            // by Notify, which is then forwarded in the load-array event.
                            var array = splodRequest.Acoustic2DRequest.NewAceArraysDto.Arrays.Find(x => x.Id == splodRequest.Acoustic2DRequest.SystemGroupArrayId);
                            array.AceOutput = newSplOdAceResponse.NewLoadArraysAceOutput;
                        }
                    }
                    catch (Exception ex)
                    {
                        status = AceStatus.FAILURE.ToString();
                        message = ex.Message;
                        // If the exception happens after deserialization, for example during id
                        // filling or the array lookup, newSplOdAceResponse is already set. The
                        // block below then still runs, but with status FAILURE.
                        PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                    }

                    // When the engine reports failure, nothing was deserialized, and only the
                    // post-processing event fires.
                    if (newSplOdAceResponse != null)
                    {
                        // Sending and caching need the main response list. The load-array event
                        // and headroom update run even without it.
                        if (newSplOdAceResponse.SplOdAceResponse != null)
                        {
                            SendSplodResposne(splOdResponseToFE, status);
                            UpdateLocalCache(splodRequest, splOdResponseToFE);
                        }

                        LoadArraysResponseEventArgs loadArraysResponseEventArgs = new()
                        {
                            NewAceArraysDto = splodRequest.Acoustic2DRequest.NewAceArraysDto,
                            UndoRedoActionName = string.Empty,
                            Status = status,
                            StatusMessage = aceDataStructure.StatusMessage
                        };

                        _predictionEvents.OnLoadArrayOutputReceived(this, loadArraysResponseEventArgs);
                        UpdateHeadroom(splodRequest, newSplOdAceResponse.NewLoadArraysAceOutput);
                    }

                    // Fires for every matched SPLoverDist reply, whether it succeeded or failed,
                    // so the caller's post-processing always completes.
                    var spl2dPostProcessing = splodRequest.Acoustic2DRequest.Spl2DPostprocessing;
                    Spl2dPostprocessingEventArgs eventArgs = new()
                    {
                        Spl2DPostprocessing = spl2dPostProcessing,
                        UserAction = splodRequest.Acoustic2DRequest.UndoRedoActionName
                    };

                    _predictionEvents.FirePostProcessing2dSpl(this, eventArgs);
                }
            }
        }

        /// <summary>
        /// Wraps the result with the graph event type and the given status text, and hands it to
        /// the solrozo manager.
        /// </summary>
        private void SendSplodResposne(SplOdResponseToFE splOdAceResponseToFE, string status)
        {
            var response = new SplvsDistanceAceResponseDTO(splOdAceResponseToFE, PredictionConstants.SPLVSDISTANCEGRAPHEVENTTYPE, status);
            _solrozoManager.SendMessageAsync(response);
        }

        /// <summary>
        /// The mode is inferred from whether SplodFrequencies is null, not from the frequency type.
        /// A non-null list writes the individual-frequency cache, and null writes the
        /// frequency-range cache.
        /// </summary>
        private void UpdateLocalCache(SplodRequest splodRequest, SplOdResponseToFE splOdAceResponse)
        {
            if (splodRequest.SplodFrequencies != null)
            {
                _acoustics2DDataService.AddUpdateSPLODIndFrequencies(splodRequest.Acoustic2DRequest.SystemGroupArrayId, splOdAceResponse);
            }
            else
            {
                _acoustics2DDataService.AddUpdateSPLODFreqRangeData(splodRequest.Acoustic2DRequest.SystemGroupArrayId, splOdAceResponse);
            }
        }

        /// <summary>
        /// Uses the same null rule as UpdateLocalCache to choose the panel key, and passes the
        /// single array output as a one-item list.
        /// </summary>
        private void UpdateHeadroom(SplodRequest splodRequest, NewLoadArraysAceOutput loadArraysOutput)
        {
            if (splodRequest.SplodFrequencies != null)
            {
                _headroomService.UpdateHeadroomData(PredictionConstants.SplodIndividualFrequncy, [loadArraysOutput]);
            }
            else
            {
                _headroomService.UpdateHeadroomData(PredictionConstants.SplodFrequencyRange, [loadArraysOutput]);
            }
        }


        /// <summary>
        /// Replaces the array's stored planes, or adds them when absent. A reply with no 2D
        /// response leaves any existing entry unchanged.
        /// </summary>
        private void UpdateArrayIdPlanes2dCollection(SplodRequest splodRequest, NewSplOdAceResponse newSplOdAceResponse)
        {
            if (newSplOdAceResponse.Acoustic2DAceResponse != null)
            {
                if (_acoustic2DService.ArrayIdPlanes2dCollection.ContainsKey(splodRequest.Acoustic2DRequest.SystemGroupArrayId))
                {
                    _acoustic2DService.ArrayIdPlanes2dCollection[splodRequest.Acoustic2DRequest.SystemGroupArrayId] = newSplOdAceResponse.Acoustic2DAceResponse;
                }
                else
                {
                    _acoustic2DService.ArrayIdPlanes2dCollection.Add(splodRequest.Acoustic2DRequest.SystemGroupArrayId, newSplOdAceResponse.Acoustic2DAceResponse);
                }
            }
        }

        /// <summary>
        /// Applies the mapping to the main, off-axis positive and off-axis negative results alike.
        /// A null list is skipped by the overload.
        /// </summary>
        private void FillFrequencyIds(SplOdResponseToFE splOdResponseToFE, List<SplodFrequency>? splodRequests)
        {
            FillFrequencyIds(splOdResponseToFE.SplOdAceResponse, splodRequests);
            FillFrequencyIds(splOdResponseToFE.SplOdAceResponseOffAxisPositive, splodRequests);
            FillFrequencyIds(splOdResponseToFE.SplOdAceResponseOffAxisNegative, splodRequests);
        }

        /// <summary>
        /// Only entries of individual-frequency type get ids, matched by exact equality of Value
        /// and Frequency. With requested {Id "A", Value 1000}, a response at 1000 gets Id "A", and
        /// one at 1001 keeps its current Id. If two requests share a value, the first one wins.
        /// </summary>
        private void FillFrequencyIds(List<SplvsDistanceAceResponse>? splvsDistanceAceResponses, List<SplodFrequency>? splodRequests)
        {
            if (splvsDistanceAceResponses != null)
            {
                foreach (var response in splvsDistanceAceResponses)
                {
                    if (response.Type == (double)SPLvsDistanceFrequencyType.InduvidualFrequency)
                    {
                        var splodFrequency = splodRequests.FirstOrDefault(x => x.Value == response.Frequency);
                        if (splodFrequency != null)
                        {
                            response.Id = splodFrequency.Id;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Always reports SUCCESS with the properties event type, whatever the service returns.
        /// </summary>
        public void GetSplvsDistanceSettingsRequest()
        {
            var splvsDistanceSettingsDTO = _splvsDistanceService.GetSplvsDistanceSettings();
            var response = new SPLvsDistanceSettingsResponseDTO(splvsDistanceSettingsDTO, PredictionConstants.SPLVSDISTANCEPROPERTIESEVENTTYPE, AceStatus.SUCCESS.ToString());
            _solrozoManager.SendMessageAsync(response);
        }

        /// <summary>
        /// The steps run in order: read the old frequency type, clear the cache, save the settings,
        /// then recompute with NoRedraw, no post-processing and isPanelSetting set.
        /// </summary>
        public void SetSplvsDistanceSettingsByFrequencyTypeRequest(string content)
        {
            var splvsDistanceSettingsDTO = JsonConvert.DeserializeObject<SPLvsDistanceSettingsDTO>(content);
            // Must be read before the transaction, which stores the new settings and would
            // otherwise hide a mode change from ClearSplodCache.
            var frequencyTypeBeforeCreate = _splvsDistanceService.GetFrequencyType(splvsDistanceSettingsDTO.SystemGroupArrayId);
            ClearSplodCache(splvsDistanceSettingsDTO, frequencyTypeBeforeCreate);
            List<SplodIndividualFrequnciesOutParams> splodIndividualFrequencies = _splvsDistanceService.SetSplvsDistanceSettingsByFrequencyTypeTransaction(splvsDistanceSettingsDTO);
            TriggerSplvsDistance(
                splvsDistanceSettingsDTO.SystemGroupArrayId,
                new SPLEventArgs()
                {
                    Acoustic2DData = Acoustic2DData.NoRedraw,
                    UndoRedoActionName = GetUserActionForSplodPropertyUpdate(splvsDistanceSettingsDTO.SystemGroupArrayId)
                },
                null,
                isPanelSetting: true);
        }

        /// <summary>
        /// Clears only when the mode is unchanged, because otherwise Notify would replay the stale
        /// cached result for that mode. For example, range to range clears the range data, while
        /// range to individual clears nothing.
        /// </summary>
        private void ClearSplodCache(SPLvsDistanceSettingsDTO splvsDistanceSettingsDTO, int frequencyType)
        {
            if (frequencyType == splvsDistanceSettingsDTO.FrequencyType)
            {
                if (frequencyType == (int)SPLvsDistanceFrequencyType.FrequencyRange)
                {
                    _acoustics2DDataService.ClearSPLODFreqRangeData(splvsDistanceSettingsDTO.SystemGroupArrayId);
                }
                else
                {
                    _acoustics2DDataService.ClearSPLODIndFrequencies(splvsDistanceSettingsDTO.SystemGroupArrayId);
                }
            }
        }
        /// <summary>
        /// For an array named "Left" this yields "Left: SPLOD property updated".
        /// </summary>
        private string GetUserActionForSplodPropertyUpdate(string systemGroupArrayID)
        {
            var array = _arraySystemsService.GetArrayNameFromId(systemGroupArrayID);
            return array + ": SPLOD property updated";
        }
    }

    /// <summary>
    /// Engine payload serialized in SendDataToAce. Arrays and ProjectData, set there, come from
    /// QuickSPLData.
    /// </summary>
    public class SplvsDistanceData : QuickSPLData
    {
        [JsonProperty("SPL_OD_Inp")]
        public SPLvsDistanceAceInput SPLvsDistanceAceInput { get; set; }
        /// <summary>
        /// SendDataToAce always sets this to NoRedraw and IsSplOdNeeded to true.
        /// </summary>
        public Acoustic2DData Acoustic2DData { get; set; }
        public bool IsSplOdNeeded { get; set; }
        /// <summary>
        /// These are copied from the array's stored 2D response, one list per main, off-axis
        /// positive and off-axis negative plane set.
        /// </summary>
        public List<Acoustic2DPlaneFromAce>? Planes2D { get; set; }
        public List<Acoustic2DPlaneFromAce>? Planes2DOffAxisPositive { get; set; }
        public List<Acoustic2DPlaneFromAce>? Planes2DOffAxisNegative { get; set; }
    }
}
