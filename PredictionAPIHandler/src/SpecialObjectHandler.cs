/*
 * Queues and runs requests that create, update, add points to, mirror, paste, duplicate, rename,
 * delete, hide or show, and convert the objects held in the NormalSO, BalconySO and RevolutionSO
 * maps of a ThreeJs venue payload. Each public entry point deserializes its JSON on a Task.Run
 * thread. It wraps the result in a RequestQueueDataForVenue under a fresh Guid and hands a private
 * worker method to VenueRequestQueueHandler.ProcessRequest, and that worker casts _queueItem back
 * to the model type. Updates that carry planes are first stored in _soCollection by request id,
 * then converted by _formatter and sent to _aceCommunicator.ValidatePlanes. The
 * OnUpdateSOPlaneValidation callback removes that entry and either commits the change or reverts
 * it from stored data. dataKeyToRequestIdMap remembers the newest update per object id, so a newer
 * update can drop an older pending one. Finished work goes out through _solrozoManager and is
 * recorded through CaptureVenueSnapshot.
 */
using Infrastructure;
using PredictionAdapter;
using PredictionDTO.FEResponse;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.RequestsDTO;
using PredictionDTO.SpecialObject;
using PredictionDTO.Tags;
using PredictionAPIHandler.Interfaces;
using Utilities;
using System.Collections.Concurrent;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VenueSynthesisService.Interfaces;
using Newtonsoft.Json;
using System.Diagnostics;
using System.Linq;
using Infrastructure.Interfaces;
using System.Reflection;
using static Utilities.PredictionConstants;
using PredictionSnapshots;
using PredictionDTO.Venue;

namespace PredictionAPIHandler.Handlers
{
    public class SpecialObjectHandler : ISpecialObjectHandler
    {
        /// <summary>
        /// Prefix for the temporary vertex and plane ids used while linked objects are rebuilt in
        /// the update worker. Vertex and plane counters both start at 0, so a vertex and a plane
        /// can both be "tmp_0"; they live in different dictionaries and do not collide.
        /// </summary>
        const string VERTEX_IDENTIFIER = "tmp_";
        private readonly ISolrozoManager _solrozoManager;
        private readonly IGcfFormatter _formatter;
        private readonly ISpecialObjectService _specialObjectService;
        private readonly IGeometryService _planesService;
        private readonly IPredictionEvents _predictionEvents;
        private readonly IVenueUtilityService _venueUtilityService;
        private readonly ITagsService _tagsService;
        private readonly IProbesService _probesService;
        private readonly IAceCommunicator _aceCommunicator;
        /// <summary>
        /// Pending update requests keyed by request id, each holding the payload, event name and
        /// action name until the validation callback claims it with TryRemove. An entry that is
        /// already gone when the callback runs, for example because a newer request for the same
        /// object removed it, makes the callback skip all processing except hiding the loader.
        /// </summary>
        private readonly ConcurrentDictionary<string, RequestData?> _soCollection = new();
        /// <summary>
        /// Always true. PasteRequest passes it as is, while create and symmetry pass its negation,
        /// so CreateSpecialObjectTransaction receives true only for clipboard pastes.
        /// </summary>
        private readonly bool IsAClipBoardOperartion = true;
        /// <summary>
        /// One stopwatch is shared by every timed operation and is used only when
        /// AppSettingsHelper.RunTimers is set. A logged time therefore covers the span from the
        /// most recent Restart by any request to the Stop.
        /// </summary>
        private Stopwatch _stopwatch = new Stopwatch();
        /// <summary>
        /// Maps an object id, as picked by HasSoGetSoId, to the id of the latest update request for
        /// that object. CheckAndReplaceIfWeHaveStaleRequests reads and replaces it on every update.
        /// </summary>
        private ConcurrentDictionary<string, string> dataKeyToRequestIdMap = new ConcurrentDictionary<string, string>();

        public SpecialObjectHandler(ISolrozoManager solrozoManager, IGcfFormatter gcfFormatter, ISpecialObjectService soService, IVenueUtilityService venueUtilityService, IGeometryService planesService, ITagsService tagsService, IPredictionEvents predictionEvents, IProbesService probesService, IAceCommunicator aceCommunicator)
        {
            _solrozoManager = solrozoManager;
            _formatter = gcfFormatter;
            _specialObjectService = soService;
            _venueUtilityService = venueUtilityService;
            _planesService = planesService;
            _tagsService = tagsService;
            _predictionEvents = predictionEvents;
            _probesService = probesService;
            _aceCommunicator = aceCommunicator;
            // Hide-state changes raised elsewhere through _predictionEvents are pushed to the
            // front end through the same path that this class uses after its own operations.
            _predictionEvents.HideStateChanged += OnTagsObjectsHideStateChanged;
        }

        private void OnTagsObjectsHideStateChanged(object sender, EventArgs e)
        {
            // The `as` cast gives null for event args of any other type, and that null is passed
            // on unchanged.
            var tagsObjectsHideStateEventArgs = e as TagsObjectsHideStateEventArgs;
            UpdateHideStateOfTagsAndObjects(tagsObjectsHideStateEventArgs);
        }
        ~SpecialObjectHandler()
        {
        }

        /// <summary>
        /// Callback that _aceCommunicator.ValidatePlanes is given, both by the update worker and by
        /// SoOperationsRequest. It claims the pending entry for the request id and merges the
        /// validation output into the stored payload. It commits only when no plane was rejected,
        /// reverts otherwise, and always sends the hide-loader message at the end, even after a
        /// logged exception.
        /// </summary>
        private void OnUpdateSOPlaneValidation(ACEDataStructure aceDataStructure)
        {
            try
            {
                if (aceDataStructure != null)
                {
                    var requestId = aceDataStructure.RequestID;
                    var statusMessageToFe = string.Empty;
                    var status = aceDataStructure.Status.ToString();
                    // The status message is a ';'-separated list: the first entry becomes errorMsg
                    // and the rest are plane ids read by HandleDegenerateResponse. For example,
                    // "bad;p1;p2" gives errorMsg "bad" and ids p1 and p2. A null or empty message
                    // leaves errorMsg empty.
                    var statusMessageInfo = GetstatusMessageInfo(aceDataStructure.StatusMessage);
                    var errorMsg = statusMessageInfo != null ? statusMessageInfo.FirstOrDefault() : string.Empty;

                    // TryRemove makes each response be handled at most once. If the request is
                    // curbed, the entry is still removed here but nothing is sent.
                    if (_soCollection.TryRemove(requestId, out var requestData) && RequestQueue.IsNotACurbedRequest(requestId))
                    {
                        // Both SUCCESS and FAILURE go down the merge-and-commit path, because
                        // FAILURE can still leave valid planes after the degenerate ones are
                        // handled. Any other status reverts the change from stored data and
                        // reports that status.
                        if (AceStatus.SUCCESS == aceDataStructure?.Status || AceStatus.FAILURE == aceDataStructure?.Status)
                        {
                            var venueData = requestData.ThreeJs;
                            var eventName = requestData.EventName;
                            var aceStatus = aceDataStructure.Status;
                            if (venueData != null)
                            {
                                // Runs before the merge and receives statusMessageToFe by ref, so
                                // any message the planes service writes is the one sent with the
                                // payload below.
                                HandleDegenerateResponse(venueData, aceStatus, ref statusMessageToFe, statusMessageInfo, eventName);

                                // If the merged validation output removed any plane, the whole
                                // change is abandoned. The stored state is resent under FAILURE
                                // with the first entry of the status message as the error.
                                var deletedPlanes = _venueUtilityService.UpdateWithACEOutputAndRemoveInvalidPlanes(aceDataStructure, venueData, planeOriginFlow: GCFConstants.PlaneOriginSpecialObjects);
                                if (deletedPlanes != null && deletedPlanes.Count != 0)
                                {
                                    SendDataFromDb(requestId, AceStatus.FAILURE.ToString(), errorMsg, requestData);
                                }
                                else if (RequestQueue.IsNotACurbedRequest(requestId))
                                {
                                    // Commits the payload and its planes to storage. The result,
                                    // the degenerate-plane tray update, probe cleanup and the
                                    // snapshot all happen only when that commit reports success.
                                    var updatePlaneStatus = UpdateSoAndGetDeletedPlanes(venueData, requestId, out var planeIdsDeleted);
                                    if (StatusCheck.IsSuccess(updatePlaneStatus))
                                    {
                                        SendDataToSignalR(venueData, eventName, status, statusMessageToFe, requestId);
                                        if (AppSettingsHelper.RunTimers)
                                        {
                                            _stopwatch.Stop();
                                            PredictionLogger.Information("*** Total time taken (Solrozo + Ace) for event type {0} is {1}: ", requestData.ActionName, _stopwatch.Elapsed.TotalMilliseconds);
                                        }
                                        UpdateDegenaratePlanesAndErrorTray(errorMsg, venueData, aceStatus);
                                        // Probes are cleared both on planes the transaction
                                        // deleted and on every plane in the payload, since all of
                                        // their geometry may have changed.
                                        _probesService.RemoveAllProbesOnPlaneTransaction(planeIdsDeleted.Concat(venueData.PlaneDataCollection.Keys));
                                        CaptureVenueSnapshot(requestData.ActionName);
                                    }
                                }
                            }
                        }
                        else
                        {
                            SendDataFromDb(requestId, status, errorMsg, requestData);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
            finally
            {
                HideLoader();
            }
        }

        /// <summary>
        /// Only for a FAILURE response: collects the payload planes flagged IsDegenarate == 1 after
        /// the merge and passes them with the error text to the planes service.
        /// </summary>
        private void UpdateDegenaratePlanesAndErrorTray(string errorMsg, ThreeJs venueData, AceStatus aceStatus)
        {
            if (AceStatus.FAILURE == aceStatus)
            {
                var deletedPlaneIds = venueData.PlaneDataCollection
                    .Where(x => x.Value.IsDegenarate == 1)
                    .Select(x => x.Key).ToList();
                _planesService.UpdateDegenaratedPlaneIdsAndErrorTray(deletedPlaneIds, errorMsg);
            }
        }

        /// <summary>
        /// Reverts a rejected change by resending stored data under EVENT_UPDATE_SPECIAL_OBJECTS
        /// with a fixed message. The third '.'-separated part of the event name selects the display
        /// name for the log. For example, "a.b.update" looks up "update"; an event name with fewer
        /// than three parts throws, and the caller's catch logs it. The revert source is that
        /// object's stored data when the payload holds an object id, and the last saved venue data
        /// otherwise.
        /// </summary>
        private void SendDataFromDb(string requestId, string status, string errorMsg, RequestData? requestData)
        {
            ThreeJs venueData;
            var statusMessageToFe = "Reverted the last change as it was generating invalid planes";
            PredictionConstants.EventTypeDisplayNames.TryGetValue(requestData.EventName.Split('.')[2], out string userFriendlyAction);
            PredictionLogger.Error($"{userFriendlyAction} failed. " + errorMsg);
            if (HasSoGetSoId(requestData.ThreeJs, out var soId) && !string.IsNullOrEmpty(soId))
            {
                venueData = _specialObjectService.GetThreeJsDataBySOC(soId);
            }
            else
            {
                venueData = _specialObjectService.GetLastSavedVenueDataFromDB(requestData.ThreeJs);
            }
            SendDataToSignalR(venueData, GCFConstants.EVENT_UPDATE_SPECIAL_OBJECTS, status, statusMessageToFe, requestId);
        }

        /// <summary>
        /// Returns null for a null or empty message, and otherwise the split with empty entries
        /// kept. For example, "err;;p1" gives ["err", "", "p1"].
        /// </summary>
        private static string[] GetstatusMessageInfo(string statusMessageFromAce)
        {
            string[] statusMessageInfo = null;
            if (!string.IsNullOrEmpty(statusMessageFromAce))
            {
                statusMessageInfo = statusMessageFromAce.Split(';');
            }

            return statusMessageInfo;
        }

        /// <summary>
        /// On FAILURE, every entry after the first is treated as a degenerate plane id. On SUCCESS,
        /// degenerate planes left over from an earlier failure are reset against this payload, but
        /// only when the planes service still tracks some.
        /// </summary>
        private void HandleDegenerateResponse(ThreeJs venueData, AceStatus status, ref string statusMessageToFe, string[] statusMessageInfo, string eventName)
        {
            if (AceStatus.FAILURE == status)
            {
                var deletedPlaneIds = statusMessageInfo.Skip(1).ToList();
                _planesService.HandleDegenerateResponse(deletedPlaneIds, ref statusMessageToFe, eventName, venueData);
            }
            else if (_planesService.GetDegeneratedPlaneIds().Count > 0)
            {
                _planesService.ResetDegeneratePlanes(venueData);
            }
        }

        /// <summary>
        /// Thin wrapper: returns the transaction status and hands back the ids of the planes the
        /// transaction deleted.
        /// </summary>
        private Utilities.StatusCheck.Status UpdateSoAndGetDeletedPlanes(PredictionDTO.GCFThreeJS.ThreeJs venueData, string requestId, out List<string> planeIdsDeleted)
        {
            return _specialObjectService.UpdateSpecialObjectAndPlanesTransaction(venueData, requestId, out planeIdsDeleted);
        }

        /// <summary>
        /// async void: the caller resumes at the await, and any failure while deserializing or
        /// queueing is logged inside the lambda rather than thrown. The empty category key is
        /// passed as is, while updates use RequestQueue.CategoryKey.FirstOrDefault().
        /// </summary>
        public async void CreateSpecialObjectRequest(string content)
        {
            await Task.Run(() =>
            {
                try
                {
                    var venueData = JsonConvert.DeserializeObject<ThreeJs>(content);
                    #pragma warning disable CS8600
                    string requestId = Guid.NewGuid().ToString();
                    #pragma warning restore CS8600
                    RequestQueueDataForVenue requestQueueData = new RequestQueueDataForVenue(venueData, requestId, string.Empty, string.Empty, string.Empty, isRevalidate: false,false);

                    Action<object> action = CreateSpecialObjectRequest;

                    VenueRequestQueueHandler.ProcessRequest(requestId, requestQueueData, action, string.Empty);

                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        /// <summary>
        /// Creation skips plane validation. The object is written with the non-clipboard flag and
        /// sent at once with SUCCESS and an empty request id. The SOC mode is then reset and a
        /// snapshot is taken with the action name the service derives for a CREATE.
        /// </summary>
        private void CreateSpecialObjectRequest(object data)
        {
            try
            {
                if (AppSettingsHelper.RunTimers)
                {
                    _stopwatch.Restart();
                }

                RequestQueueDataForVenue requestQueueData = (RequestQueueDataForVenue)data;
                var venueData = (ThreeJs)requestQueueData._queueItem;
                if (venueData != null)
                {
                    _specialObjectService.CreateSpecialObjectTransaction(venueData, !IsAClipBoardOperartion, null, null);
                    SendDataToSignalR(venueData, GCFConstants.EVENT_CREATE_SPECIAL_OBJECTS, AceStatus.SUCCESS.ToString(), string.Empty, string.Empty);
                    if (AppSettingsHelper.RunTimers)
                    {
                        _stopwatch.Stop();
                        PredictionLogger.Information("*** Total time taken in Solrozo for Create Special Object is: " + _stopwatch.Elapsed.TotalMilliseconds);
                    }
                    ResetSocMode();
                    CaptureVenueSnapshot(_specialObjectService.GetActionNameForSpecialObject(venueData, GCFConstants.CREATE));
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Only this string overload restarts the stopwatch, so calls that go straight to the
        /// ThreeJs overload are timed from whatever earlier Restart happened.
        /// </summary>
        public void UpdateSpecialObjectRequest(string soContent, string actionName, string eventName, string requestId)
        {
            if (AppSettingsHelper.RunTimers)
            {
                _stopwatch.Restart();
            }
            var venueData = JsonConvert.DeserializeObject<ThreeJs>(soContent);
            UpdateSpecialObjectRequest(venueData, actionName, eventName, requestId);

        }

        /// <summary>
        /// Registers the request in _soCollection before queueing it, so the validation callback
        /// can later find the payload under the same id. It also replaces any older pending update
        /// for the same object.
        /// </summary>
        public async void UpdateSpecialObjectRequest(ThreeJs venueData, string actionName, string eventName, string requestId)
        {
            await Task.Run(() =>
            {
                try
                {
                    if (venueData != null)
                    {
                        // A supplied request id is kept so the front end can match the reply.
                        // Without one, a new Guid is used.
                        var itemIdentifier = !string.IsNullOrEmpty(requestId) ? requestId : Guid.NewGuid().ToString();
                        // When the payload has no object, dataKey is empty, so every such request
                        // shares the "" key in dataKeyToRequestIdMap and replaces any other
                        // pending one.
                        HasSoGetSoId(venueData, out var dataKey);
                        actionName = CheckAndReplaceIfWeHaveStaleRequests(actionName, itemIdentifier, dataKey, out RequestData? staleRequest);
                        UpdateSoCollection(actionName, venueData, itemIdentifier, eventName);
                        var requestQueueData = new RequestQueueDataForVenue(venueData, itemIdentifier, actionName, GCFConstants.EVENT_UPDATE_SPECIAL_OBJECTS, string.Empty, isRevalidate: false, false);
                        Action<object> action = UpdateSpecialObjectRequest;
                        VenueRequestQueueHandler.ProcessRequest(itemIdentifier, requestQueueData, action, RequestQueue.CategoryKey.FirstOrDefault()!);
                    }
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        /// <summary>
        /// Linked objects are handled in several ordered passes. It collects those whose stored
        /// state is needed and deletes them from storage, then rebuilds each kind under its own id.
        /// Linked objects not rebuilt get temporary ids, and ParentSoIdWhenLinked references are
        /// repointed to them. SO planes no object lists are dropped. Finally the payload is
        /// validated, or committed directly when it has no planes.
        /// </summary>
        private void UpdateSpecialObjectRequest(object data)
        {
            #pragma warning disable CS8600
            var requestQueueData = (RequestQueueDataForVenue)data;
            var venueData = (ThreeJs)requestQueueData._queueItem;

            var dataKeyToNewId = new ConcurrentDictionary<string, string>();
            var tempNormalSocId = 0;
            var tempBalconySocId = 0;
            var tempRevolutionSocId = 0;

            var updatedSoIds = new HashSet<string>();
            var beforeUpdateData = new Dictionary<string, ThreeJs>();

            try
            {
                // Linked objects are rebuilt from their stored state: their planes and vertices
                // are replaced with temporary ones while the object ids are kept.

                foreach (var obj in venueData.NormalSO.Values.ToList())
                {
                    if (obj.IsLinked)
                    {
                        var beforeUpdateThreeJS = _specialObjectService.GetThreeJsDataBySOC(obj.Id);
                        // The stored state is kept when it has vertices, or whenever the id starts
                        // with "tempn_". For example, "nso_1" with no stored vertices is skipped
                        // here and later gets a temporary id, while "tempn_0" is always kept.
                        bool isTempThreeJS = !obj.Id.StartsWith("tempn_");

                        if ((beforeUpdateThreeJS.Vertices.Count > 0) || !isTempThreeJS)
                        {
                            beforeUpdateData[obj.Id] = beforeUpdateThreeJS;
                        }
                    }
                }
                foreach (var obj in venueData.BalconySO.Values.ToList())
                {
                    if (obj.IsLinked)
                    {
                        var beforeUpdateThreeJS = _specialObjectService.GetThreeJsDataBySOC(obj.Id);
                        bool isTempThreeJS = !obj.Id.StartsWith("tempb_");

                        if ((beforeUpdateThreeJS.Vertices.Count > 0) || !isTempThreeJS)
                        {
                            beforeUpdateData[obj.Id] = beforeUpdateThreeJS;
                        }
                    }
                }
                foreach (var obj in venueData.RevolutionSO.Values.ToList())
                {
                    if (obj.IsLinked)
                    {
                        var beforeUpdateThreeJS = _specialObjectService.GetThreeJsDataBySOC(obj.Id);
                        bool isTempThreeJS = !obj.Id.StartsWith("tempr_");

                        if ((beforeUpdateThreeJS.Vertices.Count > 0) || !isTempThreeJS)
                        {
                            beforeUpdateData[obj.Id] = beforeUpdateThreeJS;
                        }
                    }
                }

                // Every collected object is deleted from storage before any rebuild, and probes on
                // its deleted planes are removed. The rebuild below then recreates it under the
                // same id.
                foreach (var itm in beforeUpdateData.Keys.ToList())
                {
                    List<string> deletedPlaneIds = new List<string>();
                    _specialObjectService.DeleteSOTransaction(new List<string>() { itm }, out deletedPlaneIds, false);
                    _probesService.RemoveAllProbesOnPlaneTransaction(deletedPlaneIds);
                }

                // Normal SO
                foreach (var naArrObj in venueData.NormalSO.Values.ToList())
                {
                    if (naArrObj.IsLinked && beforeUpdateData.ContainsKey(naArrObj.Id))
                    {
                        var beforeUpdateThreeJS = beforeUpdateData[naArrObj.Id];

                        var normalSoId = naArrObj.Id;
                        // Looked up again by id from the same map that is being iterated, so this
                        // is the entry held in naArrObj.
                        venueData.NormalSO.TryGetValue(normalSoId, out var nsoObj);
                        NormalSpecialObjectDTO? currentParentSo = null;
                        if (!string.IsNullOrEmpty(nsoObj.ParentSoIdWhenLinked))
                        {
                            venueData.NormalSO.TryGetValue(nsoObj.ParentSoIdWhenLinked, out currentParentSo);
                        }

                        // 2D data and point order come from the parent in the current payload when
                        // it is present there; otherwise they come from the object's stored copy.
                        // If neither exists, the payload values stay.
                        if (currentParentSo != null)
                        {
                            nsoObj.SpecialObject2DData = currentParentSo.SpecialObject2DData;
                            nsoObj.SoPointsOrder = currentParentSo.SoPointsOrder;
                        }
                        else if (beforeUpdateThreeJS.NormalSO.TryGetValue(normalSoId, out var beforeUpdateNSOObj))
                        {
                            nsoObj.SpecialObject2DData = beforeUpdateNSOObj.SpecialObject2DData;
                            nsoObj.SoPointsOrder = beforeUpdateNSOObj.SoPointsOrder;
                        }

                        // Planes listed by the object are cloned out of the payload, so renaming
                        // them below does not touch the originals removed right after.
                        HashSet<string> planeIdsSet = new HashSet<string>(nsoObj.PlaneIds);
                        Dictionary<string, ThreeJsPlaneData> beforeUpdatedPlanes = venueData.PlaneDataCollection
                            .Where(p => planeIdsSet.Contains(p.Key))
                            .ToDictionary(p => p.Key, p => (ThreeJsPlaneData)p.Value.Clone());

                        foreach (var pKey in beforeUpdatedPlanes.Keys)
                        {
                            venueData.PlaneDataCollection.TryRemove(pKey, out var plane);
                        }
                        // Geometry is rebuilt from the payload's planes but the stored state's
                        // vertices. The stored vertex ids are cleared from the payload so that
                        // they can come back under temporary ids.
                        foreach (var key in beforeUpdateThreeJS.Vertices.Keys.ToList())
                        {
                            venueData.Vertices.TryRemove(key, out var vertex);
                        }

                        int vertID = 0;
                        Dictionary<string, string> oldToNewVertexIdMapping = new Dictionary<string, string>();
                        // Each stored vertex gets a sequential temporary id, and its own Id is
                        // rewritten to match. For example, stored v7 and v9 become tmp_0 and
                        // tmp_1.
                        foreach (var kvp in beforeUpdateThreeJS.Vertices)
                        {
                            string tempID = VERTEX_IDENTIFIER + (vertID++);

                            oldToNewVertexIdMapping[kvp.Key] = tempID;
                            kvp.Value.Id = tempID;

                            venueData.Vertices.TryAdd(tempID, kvp.Value);
                        }

                        int planeID = 0;
                        Dictionary<string, string> oldToNewPlaneIdMapping = new Dictionary<string, string>();
                        // Each cloned plane gets a sequential temporary id and is tied to this
                        // object. Its vertex lists are remapped, and references to vertices
                        // outside the stored state keep their ids. For example, Value [v7, v9, v3]
                        // becomes [tmp_0, tmp_1, v3], and TriangulatedValues "v7,v9,v3" becomes
                        // "tmp_0,tmp_1,v3".
                        foreach (var plane in beforeUpdatedPlanes)
                        {
                            string tempID = VERTEX_IDENTIFIER + (planeID++);
                            plane.Value.Id = tempID;
                            plane.Value.ObjectId = normalSoId;
                            plane.Value.Value = plane.Value.Value.Select(vid => oldToNewVertexIdMapping.ContainsKey(vid) ? oldToNewVertexIdMapping[vid] : vid).ToList();

                            if (!string.IsNullOrEmpty(plane.Value.TriangulatedValues))
                            {
                                var triangulatedValues = plane.Value.TriangulatedValues.Split(",").ToList();
                                triangulatedValues = triangulatedValues.Select(vid => oldToNewVertexIdMapping.ContainsKey(vid) ? oldToNewVertexIdMapping[vid] : vid).ToList();
                                plane.Value.TriangulatedValues = string.Join(",", triangulatedValues);
                            }

                            oldToNewPlaneIdMapping[plane.Key] = tempID;
                            venueData.PlaneDataCollection.TryAdd(tempID, plane.Value);
                        }

                        // Plane ids in the object and in each of its edges are remapped the same
                        // way. Ids absent from the map stay as they were.
                        naArrObj.PlaneIds = naArrObj.PlaneIds.Select(pid => oldToNewPlaneIdMapping.ContainsKey(pid) ? oldToNewPlaneIdMapping[pid] : pid).ToList();

                        foreach (var edge in naArrObj.Edges.Values)
                        {
                            edge.Planes = edge.Planes.Select(pid => oldToNewPlaneIdMapping.ContainsKey(pid) ? oldToNewPlaneIdMapping[pid] : pid).ToList();
                        }

                        // A payload holding only this object and its temporary planes and vertices
                        // goes to UpdatePlanes and then CreateSOWithSameId. Afterwards its
                        // collections are read back, so whatever keys those calls leave in it are
                        // what gets merged into venueData.
                        var updatedData = new ThreeJs();
                        foreach (var tempPlaneId in oldToNewPlaneIdMapping.Values)
                        {
                            if (venueData.PlaneDataCollection.TryGetValue(tempPlaneId, out var p))
                            {
                                updatedData.PlaneDataCollection[tempPlaneId] = p;
                            }
                        }
                        foreach (var tempVertId in oldToNewVertexIdMapping.Values)
                        {
                            if (venueData.Vertices.TryGetValue(tempVertId, out var v))
                            {
                                updatedData.Vertices[tempVertId] = v;
                            }
                        }
                        updatedData.NormalSO[normalSoId] = naArrObj;
                        _planesService.UpdatePlanes(updatedData, GCFConstants.EVENT_UPDATE_PLANES, true, false);
                        _specialObjectService.CreateSOWithSameId(updatedData);

                        // The temporary entries must leave venueData before the next object is
                        // rebuilt. Counters restart at 0 for every object, and TryAdd would
                        // silently keep a stale "tmp_0" from the previous one.
                        foreach (var tempId in oldToNewPlaneIdMapping.Values.ToList())
                        {
                            venueData.PlaneDataCollection.TryRemove(tempId, out var plane);
                        }

                        foreach (var kvp in updatedData.PlaneDataCollection)
                        {
                            venueData.PlaneDataCollection[kvp.Key] = kvp.Value;
                        }
                        foreach (var tempVertId in oldToNewVertexIdMapping.Values.ToList())
                        {
                            venueData.Vertices.TryRemove(tempVertId, out var vertex);
                        }
                        foreach (var kvp in updatedData.Vertices)
                        {
                            venueData.Vertices[kvp.Key] = kvp.Value;
                        }
                        if (updatedData.NormalSO.TryGetValue(normalSoId, out var updatedNso))
                        {
                            venueData.NormalSO[normalSoId] = updatedNso;
                        }
                        // Recorded so the temporary-id pass below also excludes this object.
                        updatedSoIds.Add(normalSoId);
                    }
                }

                // Balcony SO
                foreach (var naArrObj in venueData.BalconySO.Values.ToList())
                {
                    // Same steps as the NormalSO rebuild, applied to balcony entries and their
                    // parent lookup in BalconySO.
                    if (naArrObj.IsLinked && beforeUpdateData.ContainsKey(naArrObj.Id))
                    {
                        var beforeUpdateThreeJS = beforeUpdateData[naArrObj.Id];

                        var balSoId = naArrObj.Id;
                        venueData.BalconySO.TryGetValue(balSoId, out var bsoObj);
                        BalconySpecialObjectDTO? currentParentSo = null;
                        if (!string.IsNullOrEmpty(bsoObj.ParentSoIdWhenLinked))
                        {
                            venueData.BalconySO.TryGetValue(bsoObj.ParentSoIdWhenLinked, out currentParentSo);
                        }

                        if (currentParentSo != null)
                        {
                            bsoObj.SpecialObject2DData = currentParentSo.SpecialObject2DData;
                            bsoObj.SoPointsOrder = currentParentSo.SoPointsOrder;
                        }
                        else if (beforeUpdateThreeJS.BalconySO.TryGetValue(balSoId, out var beforeUpdateBSOObj))
                        {
                            bsoObj.SpecialObject2DData = beforeUpdateBSOObj.SpecialObject2DData;
                            bsoObj.SoPointsOrder = beforeUpdateBSOObj.SoPointsOrder;
                        }

                        HashSet<string> planeIdsSet = new HashSet<string>(bsoObj.PlaneIds);
                        Dictionary<string, ThreeJsPlaneData> beforeUpdatedPlanes = venueData.PlaneDataCollection
                            .Where(p => planeIdsSet.Contains(p.Key))
                            .ToDictionary(p => p.Key, p => (ThreeJsPlaneData)p.Value.Clone());

                        foreach (var pKey in beforeUpdatedPlanes.Keys)
                        {
                            venueData.PlaneDataCollection.TryRemove(pKey, out var plane);
                        }
                        foreach (var key in beforeUpdateThreeJS.Vertices.Keys.ToList())
                        {
                            venueData.Vertices.TryRemove(key, out var vertex);
                        }

                        int vertID = 0;
                        Dictionary<string, string> oldToNewVertexIdMapping = new Dictionary<string, string>();
                        foreach (var kvp in beforeUpdateThreeJS.Vertices)
                        {
                            string tempID = VERTEX_IDENTIFIER + (vertID++);

                            oldToNewVertexIdMapping[kvp.Key] = tempID;
                            kvp.Value.Id = tempID;

                            venueData.Vertices.TryAdd(tempID, kvp.Value);
                        }

                        int planeID = 0;
                        Dictionary<string, string> oldToNewPlaneIdMapping = new Dictionary<string, string>();
                        foreach (var plane in beforeUpdatedPlanes)
                        {
                            string tempID = VERTEX_IDENTIFIER + (planeID++);
                            plane.Value.Id = tempID;
                            plane.Value.ObjectId = balSoId;
                            plane.Value.Value = plane.Value.Value.Select(vid => oldToNewVertexIdMapping.ContainsKey(vid) ? oldToNewVertexIdMapping[vid] : vid).ToList();

                            if (!string.IsNullOrEmpty(plane.Value.TriangulatedValues))
                            {
                                var triangulatedValues = plane.Value.TriangulatedValues.Split(",").ToList();
                                triangulatedValues = triangulatedValues.Select(vid => oldToNewVertexIdMapping.ContainsKey(vid) ? oldToNewVertexIdMapping[vid] : vid).ToList();
                                plane.Value.TriangulatedValues = string.Join(",", triangulatedValues);
                            }

                            oldToNewPlaneIdMapping[plane.Key] = tempID;
                            venueData.PlaneDataCollection.TryAdd(tempID, plane.Value);
                        }

                        // The balcony block remaps PlaneIds and edges on bsoObj, which is the same
                        // entry as naArrObj from the lookup above.
                        bsoObj.PlaneIds = bsoObj.PlaneIds.Select(pid => oldToNewPlaneIdMapping.ContainsKey(pid) ? oldToNewPlaneIdMapping[pid] : pid).ToList();

                        foreach (var edge in bsoObj.Edges.Values)
                        {
                            edge.Planes = edge.Planes.Select(pid => oldToNewPlaneIdMapping.ContainsKey(pid) ? oldToNewPlaneIdMapping[pid] : pid).ToList();
                        }

                        var updatedData = new ThreeJs();
                        foreach (var tempPlaneId in oldToNewPlaneIdMapping.Values)
                        {
                            if (venueData.PlaneDataCollection.TryGetValue(tempPlaneId, out var p))
                            {
                                updatedData.PlaneDataCollection[tempPlaneId] = p;
                            }
                        }
                        foreach (var tempVertId in oldToNewVertexIdMapping.Values)
                        {
                            if (venueData.Vertices.TryGetValue(tempVertId, out var v))
                            {
                                updatedData.Vertices[tempVertId] = v;
                            }
                        }
                        updatedData.BalconySO[balSoId] = bsoObj;
                        _planesService.UpdatePlanes(updatedData, GCFConstants.EVENT_UPDATE_PLANES, true, false);
                        _specialObjectService.CreateSOWithSameId(updatedData);

                        foreach (var tempId in oldToNewPlaneIdMapping.Values.ToList())
                        {
                            venueData.PlaneDataCollection.TryRemove(tempId, out var plane);
                        }
                        foreach (var kvp in updatedData.PlaneDataCollection)
                        {
                            venueData.PlaneDataCollection[kvp.Key] = kvp.Value;
                        }

                        foreach (var tempVertId in oldToNewVertexIdMapping.Values.ToList())
                        {
                            venueData.Vertices.TryRemove(tempVertId, out var vertex);
                        }
                        foreach (var kvp in updatedData.Vertices)
                        {
                            venueData.Vertices[kvp.Key] = kvp.Value;
                        }
                        if (updatedData.BalconySO.TryGetValue(balSoId, out var updatedBso))
                        {
                            venueData.BalconySO[balSoId] = updatedBso;
                        }
                        updatedSoIds.Add(balSoId);
                    }
                }

                // Revolution SO
                foreach (var naArrObj in venueData.RevolutionSO.Values.ToList())
                {
                    // Same steps again for revolution entries, with parents looked up in
                    // RevolutionSO.
                    if (naArrObj.IsLinked && beforeUpdateData.ContainsKey(naArrObj.Id))
                    {
                        var beforeUpdateThreeJS = beforeUpdateData[naArrObj.Id];

                        var revSoId = naArrObj.Id;
                        venueData.RevolutionSO.TryGetValue(revSoId, out var rsoObj);
                        RevolutionSpecialObjectDTO? currentParentSo = null;
                        if (!string.IsNullOrEmpty(rsoObj.ParentSoIdWhenLinked))
                        {
                            venueData.RevolutionSO.TryGetValue(rsoObj.ParentSoIdWhenLinked, out currentParentSo);
                        }

                        if (currentParentSo != null)
                        {
                            rsoObj.SpecialObject2DData = currentParentSo.SpecialObject2DData;
                            rsoObj.SoPointsOrder = currentParentSo.SoPointsOrder;
                        }
                        else if (beforeUpdateThreeJS.RevolutionSO.TryGetValue(revSoId, out var beforeUpdateRSOObj))
                        {
                            rsoObj.SpecialObject2DData = beforeUpdateRSOObj.SpecialObject2DData;
                            rsoObj.SoPointsOrder = beforeUpdateRSOObj.SoPointsOrder;
                        }

                        HashSet<string> planeIdsSet = new HashSet<string>(rsoObj.PlaneIds);
                        Dictionary<string, ThreeJsPlaneData> beforeUpdatedPlanes = venueData.PlaneDataCollection
                            .Where(p => planeIdsSet.Contains(p.Key))
                            .ToDictionary(p => p.Key, p => (ThreeJsPlaneData)p.Value.Clone());

                        foreach (var pKey in beforeUpdatedPlanes.Keys)
                        {
                            venueData.PlaneDataCollection.TryRemove(pKey, out var plane);
                        }
                        foreach (var key in beforeUpdateThreeJS.Vertices.Keys.ToList())
                        {
                            venueData.Vertices.TryRemove(key, out var vertex);
                        }

                        int vertID = 0;
                        Dictionary<string, string> oldToNewVertexIdMapping = new Dictionary<string, string>();
                        foreach (var kvp in beforeUpdateThreeJS.Vertices)
                        {
                            string tempID = VERTEX_IDENTIFIER + (vertID++);

                            oldToNewVertexIdMapping[kvp.Key] = tempID;
                            kvp.Value.Id = tempID;

                            venueData.Vertices.TryAdd(tempID, kvp.Value);
                        }

                        int planeID = 0;
                        Dictionary<string, string> oldToNewPlaneIdMapping = new Dictionary<string, string>();
                        foreach (var plane in beforeUpdatedPlanes)
                        {
                            string tempID = VERTEX_IDENTIFIER + (planeID++);
                            plane.Value.Id = tempID;
                            plane.Value.ObjectId = revSoId;
                            plane.Value.Value = plane.Value.Value.Select(vid => oldToNewVertexIdMapping.ContainsKey(vid) ? oldToNewVertexIdMapping[vid] : vid).ToList();

                            if (!string.IsNullOrEmpty(plane.Value.TriangulatedValues))
                            {
                                var triangulatedValues = plane.Value.TriangulatedValues.Split(",").ToList();
                                triangulatedValues = triangulatedValues.Select(vid => oldToNewVertexIdMapping.ContainsKey(vid) ? oldToNewVertexIdMapping[vid] : vid).ToList();
                                plane.Value.TriangulatedValues = string.Join(",", triangulatedValues);
                            }

                            oldToNewPlaneIdMapping[plane.Key] = tempID;
                            venueData.PlaneDataCollection.TryAdd(tempID, plane.Value);
                        }

                        rsoObj.PlaneIds = rsoObj.PlaneIds.Select(pid => oldToNewPlaneIdMapping.ContainsKey(pid) ? oldToNewPlaneIdMapping[pid] : pid).ToList();

                        foreach (var edge in rsoObj.Edges.Values)
                        {
                            edge.Planes = edge.Planes.Select(pid => oldToNewPlaneIdMapping.ContainsKey(pid) ? oldToNewPlaneIdMapping[pid] : pid).ToList();
                        }

                        var updatedData = new ThreeJs();
                        foreach (var tempPlaneId in oldToNewPlaneIdMapping.Values)
                        {
                            if (venueData.PlaneDataCollection.TryGetValue(tempPlaneId, out var p))
                            {
                                updatedData.PlaneDataCollection[tempPlaneId] = p;
                            }
                        }
                        foreach (var tempVertId in oldToNewVertexIdMapping.Values)
                        {
                            if (venueData.Vertices.TryGetValue(tempVertId, out var v))
                            {
                                updatedData.Vertices[tempVertId] = v;
                            }
                        }
                        updatedData.RevolutionSO[revSoId] = rsoObj;
                        _planesService.UpdatePlanes(updatedData, GCFConstants.EVENT_UPDATE_PLANES, true, false);
                        _specialObjectService.CreateSOWithSameId(updatedData);

                        foreach (var tempId in oldToNewPlaneIdMapping.Values.ToList())
                        {
                            venueData.PlaneDataCollection.TryRemove(tempId, out var plane);
                        }

                        foreach (var kvp in updatedData.PlaneDataCollection)
                        {
                            venueData.PlaneDataCollection[kvp.Key] = kvp.Value;
                        }
                        foreach (var tempVertId in oldToNewVertexIdMapping.Values.ToList())
                        {
                            venueData.Vertices.TryRemove(tempVertId, out var vertex);
                        }
                        foreach (var kvp in updatedData.Vertices)
                        {
                            venueData.Vertices[kvp.Key] = kvp.Value;
                        }
                        if (updatedData.RevolutionSO.TryGetValue(revSoId, out var updatedRso))
                        {
                            venueData.RevolutionSO[revSoId] = updatedRso;
                        }
                        updatedSoIds.Add(revSoId);
                    }
                }

                // Linked objects that were not rebuilt above get temporary ids.

                #region NormalSO
                foreach (var naArrObj in venueData.NormalSO.Values.ToList())
                {
                    // Linked entries that were not rebuilt are re-keyed to "tempn_" plus a
                    // counter, in iteration order, and their planes' ObjectId follows. For
                    // example, two such entries "nso_4" and "nso_8" become tempn_0 and tempn_1,
                    // and both mappings are recorded in dataKeyToNewId.
                    if (naArrObj.IsLinked && !beforeUpdateData.ContainsKey(naArrObj.Id) && !updatedSoIds.Contains(naArrObj.Id))
                    {
                        var socOldId = naArrObj.Id;
                        venueData.NormalSO.TryRemove(socOldId, out var existingValue2);
                        var socId = "tempn_" + tempNormalSocId.ToString();
                        existingValue2.Id = socId;
                        dataKeyToNewId[socOldId] = socId;
                        venueData.NormalSO.TryAdd(socId, existingValue2);

                        foreach (var pKey in existingValue2.PlaneIds)
                        {
                            if (venueData.PlaneDataCollection.TryGetValue(pKey, out var plane))
                            {
                                plane.ObjectId = socId;
                            }
                        }
                        tempNormalSocId++;
                    }
                }
                #endregion

                #region BalconySO
                foreach (var balObj in venueData.BalconySO.Values.ToList())
                {
                    // Balcony counterpart with the "tempb_" prefix and its own counter, so
                    // numbering starts at 0 independently of the normal entries.
                    if (balObj.IsLinked && !beforeUpdateData.ContainsKey(balObj.Id) && !updatedSoIds.Contains(balObj.Id))
                    {
                        var socOldId = balObj.Id;
                        venueData.BalconySO.TryRemove(socOldId, out var existingValue2);
                        var socId = "tempb_" + tempBalconySocId.ToString();
                        existingValue2.Id = socId;
                        dataKeyToNewId[socOldId] = socId;
                        venueData.BalconySO.TryAdd(socId, existingValue2);

                        foreach (var pKey in existingValue2.PlaneIds)
                        {
                            if (venueData.PlaneDataCollection.TryGetValue(pKey, out var plane))
                            {
                                plane.ObjectId = socId;
                            }
                        }
                        tempBalconySocId++;
                    }
                }
                #endregion

                #region RevolutionSO
                foreach (var revObj in venueData.RevolutionSO.Values.ToList())
                {
                    // Revolution counterpart with the "tempr_" prefix and its own counter.
                    if (revObj.IsLinked && !beforeUpdateData.ContainsKey(revObj.Id) && !updatedSoIds.Contains(revObj.Id))
                    {
                        var socOldId = revObj.Id;
                        venueData.RevolutionSO.TryRemove(socOldId, out var existingValue2);
                        var socId = "tempr_" + tempRevolutionSocId.ToString();
                        existingValue2.Id = socId;
                        dataKeyToNewId[socOldId] = socId;
                        venueData.RevolutionSO.TryAdd(socId, existingValue2);

                        foreach (var pKey in existingValue2.PlaneIds)
                        {
                            if (venueData.PlaneDataCollection.TryGetValue(pKey, out var plane))
                            {
                                plane.ObjectId = socId;
                            }
                        }
                        tempRevolutionSocId++;
                    }
                }
                #endregion

                // Point linked objects to the temporary ids of their parents
                foreach (var kvp in dataKeyToNewId)
                {
                    string oldId = kvp.Key;
                    string newId = kvp.Value;

                    foreach (var naArrObj in venueData.NormalSO.Values.ToList())
                    {
                        if (naArrObj.IsLinked && naArrObj.ParentSoIdWhenLinked == oldId)
                        {
                            naArrObj.ParentSoIdWhenLinked = newId;
                        }
                    }

                    foreach (var bsoArrObj in venueData.BalconySO.Values.ToList())
                    {
                        if (bsoArrObj.IsLinked && bsoArrObj.ParentSoIdWhenLinked == oldId)
                        {
                            bsoArrObj.ParentSoIdWhenLinked = newId;
                        }
                    }

                    foreach (var rsoArrObj in venueData.RevolutionSO.Values.ToList())
                    {
                        if (rsoArrObj.IsLinked && rsoArrObj.ParentSoIdWhenLinked == oldId)
                        {
                            rsoArrObj.ParentSoIdWhenLinked = newId;
                        }
                    }
                }

                // remove special object planes that no longer belong to any special object
                HashSet<string> allValidPlaneIds = new HashSet<string>();
                // Collects every plane id that any object in the three maps still lists.
                foreach (var normalSO in venueData.NormalSO.Values)
                {
                    foreach (var planeId in normalSO.PlaneIds)
                    {
                        allValidPlaneIds.Add(planeId);
                    }
                }

                foreach (var balconySO in venueData.BalconySO.Values)
                {
                    foreach (var planeId in balconySO.PlaneIds)
                    {
                        allValidPlaneIds.Add(planeId);
                    }
                }

                foreach (var revolutionSO in venueData.RevolutionSO.Values)
                {
                    foreach (var planeId in revolutionSO.PlaneIds)
                    {
                        allValidPlaneIds.Add(planeId);
                    }
                }

                // Only planes flagged IsSOPlane are dropped when no object lists them; every other
                // plane in the payload stays.
                var planeIdsToRemove = venueData.PlaneDataCollection
                    .Where(p => p.Value.IsSOPlane && !allValidPlaneIds.Contains(p.Key))
                    .Select(p => p.Key)
                    .ToList();

                foreach (var planeId in planeIdsToRemove)
                {
                    venueData.PlaneDataCollection.TryRemove(planeId, out var _);
                }

                // With at least one plane, temporary ids are resolved first, because the GCF
                // conversion and later validation work on the resolved payload. The _soCollection
                // entry made by the public overload then waits for the callback. With no planes,
                // the payload is committed and sent directly, and the pending entry is removed
                // here because no callback will come.
                if (venueData.PlaneDataCollection.Count >= 1)
                {
                    _venueUtilityService.UpdateTempIdsInThreeJs(venueData);
                    var gcfData = _formatter.ConvertToGcfFormat(venueData);
                    _aceCommunicator.ValidatePlanes(gcfData, requestQueueData._itemIdentifier, OnUpdateSOPlaneValidation);
                }
                else
                {
                    UpdateSoAndGetDeletedPlanes(venueData, requestQueueData._itemIdentifier, out var planeIdsDeleted);
                    SendDataToSignalR(venueData, requestQueueData._eventName, AceStatus.SUCCESS.ToString(), string.Empty, requestQueueData._itemIdentifier);
                    _soCollection.TryRemove(requestQueueData._itemIdentifier, out _);
                    CaptureVenueSnapshot(requestQueueData._actionName);
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Returns the first key of the first non-empty map, checked in the order BalconySO,
        /// NormalSO, RevolutionSO. When all three maps are empty it returns false with an empty
        /// key, which callers use to mean there is no object to create or look up.
        /// </summary>
        private bool HasSoGetSoId(ThreeJs venueData, out string dataKey)
        {
            bool isSoCreationRequest = true;
            if (venueData.BalconySO.Count > 0)
            {
                dataKey = venueData.BalconySO.Keys.FirstOrDefault();
            }
            else if (venueData.NormalSO.Count > 0)
            {
                dataKey = venueData.NormalSO.Keys.FirstOrDefault();
            }
            else if (venueData.RevolutionSO.Count > 0)
            {
                dataKey = venueData.RevolutionSO.Keys.FirstOrDefault();
            }
            else
            {
                dataKey = string.Empty;
                isSoCreationRequest = false;
            }
            return isSoCreationRequest;
        }

        /// <summary>
        /// Like the other entry points, failures while deserializing and queueing are logged.
        /// </summary>
        public async void AddPointRequest(string content, string actionName)
        {
            await Task.Run(() =>
            {
                try
                {
                var addPointsData = JsonConvert.DeserializeObject<AddPointRequestModel>(content);

                #pragma warning disable CS8600
                string requestId = Guid.NewGuid().ToString();
                #pragma warning restore CS8600
                // The action name rides in the queue data, and the worker uses it as the snapshot
                // label.
                RequestQueueDataForVenue requestQueueData = new RequestQueueDataForVenue(addPointsData, requestId, actionName, string.Empty, string.Empty, isRevalidate: false,false);

                Action<object> action = AddPointRequest;

                VenueRequestQueueHandler.ProcessRequest(requestId, requestQueueData, action, string.Empty);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }
        /// <summary>
        /// Adding points skips plane validation. The transaction is applied and an
        /// AddPointResponseDto is sent with a fixed SUCCESS status, so a transaction that throws
        /// sends nothing and is only logged.
        /// </summary>
        private void AddPointRequest(object data)
        {
            try
            {
                if (AppSettingsHelper.RunTimers)
                {
                    _stopwatch.Restart();
                }

                RequestQueueDataForVenue requestQueueData = (RequestQueueDataForVenue)data;
                var addPointsData = (AddPointRequestModel)requestQueueData._queueItem;
                if (addPointsData != null)
                {
                    _specialObjectService.AddPointTransaction(addPointsData);
                    var soResponse = new AddPointResponseDto(addPointsData, GCFConstants.EVENT_ADD_POINTS_TO_SO, "SUCCESS", string.Empty);
                    _solrozoManager.SendMessageAsync(soResponse);
                    if (AppSettingsHelper.RunTimers)
                    {
                        _stopwatch.Stop();
                        PredictionLogger.Information("*** Total time taken in Solrozo for AddPoint is: " + _stopwatch.Elapsed.TotalMilliseconds);
                    }
                    CaptureVenueSnapshot(requestQueueData._actionName);
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Raises the venue-changed event with this handler as sender and the action name as the
        /// label of the user action.
        /// </summary>
        private void CaptureVenueSnapshot(string userActionName)
        {
            _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(userActionName));
        }

        /// <summary>
        /// Overwrites any existing entry for the same request id. The callback later reads
        /// EventName, ThreeJs and ActionName from it.
        /// </summary>
        private void UpdateSoCollection(string action, ThreeJs venueData, string requestId, string eventName)
        {
            _soCollection[requestId] = new(eventName, venueData, action, string.Empty, false);
        }

        /// <summary>
        /// For example, update A for "nso_1" is still pending when update B for "nso_1" arrives.
        /// A's entry is taken out of _soCollection, so its validation callback will skip it. With
        /// queueing enabled, A is also marked DropIt and B's action name may be rewritten to a bulk
        /// name. The map then points "nso_1" at B. If A was already handled, nothing is dropped and
        /// B's name is unchanged.
        /// </summary>
        private string CheckAndReplaceIfWeHaveStaleRequests(string actionName, string requestId, string dataKey, out RequestData? staleRequest)
        {
            var currentDataKey = dataKey;

            if (dataKeyToRequestIdMap.TryRemove(currentDataKey, out var lastRequestId))
            {
                if (_soCollection.TryRemove(lastRequestId, out staleRequest) && AppSettingsHelper.UseQueueing)
                {
                    RequestQueue.SetState(lastRequestId, ProcessingState.DropIt);
                    actionName = UpdateActionNameOnSuccessfulRequestDrop(actionName);
                }
            }
            else
            {
                staleRequest = null;
            }

            dataKeyToRequestIdMap.AddOrUpdate(currentDataKey, requestId, (key, value) => requestId);

            return actionName;
        }

        /// <summary>
        /// Turns "Add Point &lt;name&gt;:&lt;rest&gt;" into "Bulk Update &lt;name&gt;". For
        /// example, "Add Point Straight: 3" becomes "Bulk Update Straight", since the colon sits at
        /// index 18 and the prefix is 10 characters long. A name without a colon, or with one
        /// inside the prefix, makes Substring throw. That is logged, and the original name is
        /// returned.
        /// </summary>
        private string UpdateActionNameOnSuccessfulRequestDrop(string actionName)
        {
            var predAction = "Add Point ";
            if (actionName.StartsWith(predAction))
            {
                try
                {
                    var startIndex = predAction.Length;
                    var endIndex = actionName.IndexOf(":");
                    actionName = "Bulk Update " + actionName.Substring(startIndex, endIndex - startIndex);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            }
            return actionName;
        }

        private void SendDataToSignalR(ThreeJs venueData, string eventType, string status, string statusMsg, string requestId)
        {
            // The tags service merges tag data and the status fields into the payload before it is
            // sent.
            var pData = _tagsService.UpdateTagsInThreeJs(venueData, eventType, status, statusMsg, requestId);
            _solrozoManager.SendMessageAsync(pData);

            IEnumerable<string> planeIds;
            // Delete events take every plane id known to the service for the hide-state refresh;
            // other events use only the planes in the payload.
            if(eventType == GCFConstants.EVENT_DELETE_PLANES)
            {
                planeIds = _specialObjectService.GetAllPlaneIds();
            }
            else
            {
                planeIds = venueData.PlaneDataCollection.Keys;
            }

            UpdateHideStateOfTagsAndObjects(new TagsObjectsHideStateEventArgs() { GeometryIds = planeIds });
        }

        private void HideLoaderForPasteOperation(string eventType)
        {
            if (eventType == GCFConstants.EVENT_PASTE)
            {
                HideLoader();
            }
        }

        /// <summary>
        /// The transaction result is always reported with a fixed SUCCESS status. A failure is only
        /// logged, and no message is sent.
        /// </summary>
        private void UpdateHideStateOfTagsAndObjects(TagsObjectsHideStateEventArgs tagsObjectsHideStateEventArgs)
        {
            try
            {
                var result = _specialObjectService.UpdateHideStateOfTagsAndObjectsTransaction(tagsObjectsHideStateEventArgs);
                var response = new TagsAndObjectsHideShowResponseDto(result, GCFConstants.EVENT_UPDATE_OBJECTS_AND_TAGS_HIDE_STATE, "SUCCESS", string.Empty);
                _solrozoManager.SendMessageAsync(response);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        public async void CreateSoSymmetryRequest(string content, string axis, string actionName)
        {
            await Task.Run(() =>
            {
                try
                {
                var venueData = JsonConvert.DeserializeObject<ThreeJs>(content);

                #pragma warning disable CS8600
                string requestId = Guid.NewGuid().ToString();
                #pragma warning restore CS8600
                // The mirror axis travels in the queue data as Axis, and the worker passes it to
                // the parent update.
                RequestQueueDataForVenue requestQueueData = new RequestQueueDataForVenue(venueData, requestId, actionName, string.Empty, string.Empty, isRevalidate: false, false, axis);

                Action<object> action = CreateSoSymmetryRequest;

                VenueRequestQueueHandler.ProcessRequest(requestId, requestQueueData, action, string.Empty);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        /// <summary>
        /// Names for linked entries are fixed before creation. The payload is then created and
        /// validated as an update under the non-clipboard flag, and the parents are updated with
        /// the axis and sent.
        /// </summary>
        private void CreateSoSymmetryRequest(object data)
        {
            try
            {
                RequestQueueDataForVenue requestQueueData = (RequestQueueDataForVenue)data;
                var venueData = (ThreeJs)requestQueueData._queueItem;
                HandleNameForLinkedSO(venueData);
                if (venueData != null)
                {
                    CreateAndUpdateSO(venueData, requestQueueData._actionName, GCFConstants.EVENT_UPDATE_SPECIAL_OBJECTS, !IsAClipBoardOperartion, requestQueueData._itemIdentifier, null, null);
                    UpdateParntSoAndSendToFe(venueData, requestQueueData.Axis);
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }
        /// <summary>
        /// Each linked entry gets " Linked " and a number appended, numbered after the stored
        /// parent's current links. For example, a child "Box" whose parent already lists 2 ids in
        /// LinkedSoIdsAndMirroredAxis becomes "Box Linked 3".
        /// </summary>
        private void HandleNameForLinkedSO(ThreeJs threeJs)
        {
            foreach (var soObj in threeJs.NormalSO)
            {
                if (soObj.Value.IsLinked)
                {
                    var normalSo = _specialObjectService.GetNormalSO(soObj.Value.ParentSoIdWhenLinked);
                    soObj.Value.Name = soObj.Value.Name + " Linked " + (normalSo.LinkedSoIdsAndMirroredAxis.Keys.Count + 1);
                }
            }

            foreach (var soObj in threeJs.BalconySO)
            {
                if (soObj.Value.IsLinked)
                {
                    var balconySo = _specialObjectService.GetBalconySO(soObj.Value.ParentSoIdWhenLinked);
                    soObj.Value.Name = soObj.Value.Name + " Linked " + (balconySo.LinkedSoIdsAndMirroredAxis.Keys.Count + 1);
                }
            }

            foreach (var soObj in threeJs.RevolutionSO)
            {
                if (soObj.Value.IsLinked)
                {
                    var revolutionSo = _specialObjectService.GetRevolutionSO(soObj.Value.ParentSoIdWhenLinked);
                    soObj.Value.Name = soObj.Value.Name + " Linked " + (revolutionSo.LinkedSoIdsAndMirroredAxis.Keys.Count + 1);
                }
            }
        }
        private void UpdateParntSoAndSendToFe(ThreeJs threeJs, string axis)
        {
            // The service returns the updated parent objects, and they are sent under
            // EVENT_UPDATE_PARENT_SPECIAL_OBJECTS.
            var parentSpecialObjects = _specialObjectService.UpdateParentSo(threeJs, axis);
            var response = new SpecialObjectUpdateParentModel(parentSpecialObjects, GCFConstants.EVENT_UPDATE_PARENT_SPECIAL_OBJECTS, "SUCCESS", string.Empty);
            _solrozoManager.SendMessageAsync(response);
        }

        /// <summary>
        /// Runs synchronously on the caller's thread, passing the clipboard flag together with the
        /// object order and id map produced by the duplicate flow. Failures are logged, not thrown.
        /// </summary>
        public void PasteRequest(ThreeJs threeJs, string actionName, string eventName, string requestId, List<string>? objectIds, ConcurrentDictionary<string, string>? oldRealvsNewTempObjectIds)
        {
            try
            {
                CreateAndUpdateSO(threeJs, actionName, eventName, IsAClipBoardOperartion, requestId, objectIds, oldRealvsNewTempObjectIds);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }
        /// <summary>
        /// The create transaction runs only when the payload holds at least one object; the
        /// validation or commit step follows either way.
        /// </summary>
        private void CreateAndUpdateSO(ThreeJs threeJs, string actionName, string eventName, bool isAClipBoardOperartion, string requestId, List<string>? objectIds = null, ConcurrentDictionary<string, string>? oldRealvsNewTempObjectIds = null)
        {
            if (HasSoGetSoId(threeJs, out var dataKey))
            {
                _specialObjectService.CreateSpecialObjectTransaction(threeJs, isAClipBoardOperartion, objectIds, oldRealvsNewTempObjectIds);
            }
            SoOperationsRequest(threeJs, actionName, eventName, requestId);
        }

        /// <summary>
        /// With planes, the request is registered in _soCollection before ValidatePlanes is called,
        /// because the callback looks it up by the same request id. Without planes, the payload is
        /// committed and sent as SUCCESS without touching _soCollection. A null payload does
        /// nothing.
        /// </summary>
        public void SoOperationsRequest(ThreeJs venueData, string actionName, string eventName, string requestId)
        {
            if (venueData != null)
            {
                if (venueData.PlaneDataCollection.Count >= 1)
                {
                    _venueUtilityService.UpdateTempIdsInThreeJs(venueData);
                    var gcfData = _formatter.ConvertToGcfFormat(venueData);
                    UpdateSoCollection(actionName, venueData, requestId, eventName);
                    _aceCommunicator.ValidatePlanes(gcfData, requestId, OnUpdateSOPlaneValidation);
                }
                else
                {
                    UpdateSoAndGetDeletedPlanes(venueData, requestId, out var planeIdsDeleted);
                    SendDataToSignalR(venueData, eventName, AceStatus.SUCCESS.ToString(), string.Empty, requestId);
                    CaptureVenueSnapshot(actionName);
                }
            }
        }

        public void SetSocMode(int mode)
        {
            // The int is cast straight to the enum, and the cast itself accepts any value.
            _specialObjectService.SetSocMode((VenueEnums.SocMode)mode);
        }

        public void ResetSocMode()
        {
            _specialObjectService.ResetSocMode();
        }

        public async void RenameSocRequest(string body)
        {
            await Task.Run(() =>
            {
                try
                {
                    var renameModel = JsonConvert.DeserializeObject<RenameSocRequest>(body);

                    #pragma warning disable CS8600
                    string requestId = Guid.NewGuid().ToString();
                    #pragma warning restore CS8600
                    RequestQueueDataForVenue requestQueueData = new RequestQueueDataForVenue(renameModel, requestId, string.Empty, string.Empty, string.Empty, isRevalidate: false, false);

                    Action<object> action = RenameSocRequest;

                    VenueRequestQueueHandler.ProcessRequest(requestId, requestQueueData, action, string.Empty);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        /// <summary>
        /// A rename sends no reply from here; it only applies the transaction and takes a snapshot.
        /// </summary>
        private void RenameSocRequest(object data)
        {
            try
            {
                RequestQueueDataForVenue requestQueueData = (RequestQueueDataForVenue)data;
                var renameModel = (RenameSocRequest)requestQueueData._queueItem;

                _specialObjectService.RenameSocTransaction(renameModel);

                var actionName = GetActionNameForRenameSoc(renameModel);
                CaptureVenueSnapshot(actionName);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Several ids give "Rename Objects: &lt;new name&gt;"; one id gives, for example, "Rename
        /// Straight: &lt;new name&gt;" for an "nso_" id. An empty id list makes the index throw,
        /// and the worker's catch logs it after the rename has already been applied.
        /// </summary>
        private string GetActionNameForRenameSoc(RenameSocRequest renameModel)
        {
            var actionName = "Rename ";
            if (renameModel.SocIds.Count > 1)
            {
                actionName += ("Objects: " + renameModel.Name);
            }
            else
            {
                var socName = GetSocName(renameModel.SocIds[0]);
                actionName += (socName + ": " + renameModel.Name);
            }

            return actionName;
        }

        /// <summary>
        /// Maps only the three id prefixes shown to display words; any other id gives an empty
        /// name. The other action-name helpers use the service's GetSocName instead.
        /// </summary>
        private string GetSocName(string socId)
        {
            var name = string.Empty;
            if (socId.StartsWith("bso_"))
            {
                name = "Curved";
            }
            else if (socId.StartsWith("nso_"))
            {
                name = "Straight";
            }
            else if (socId.StartsWith("rso_"))
            {
                name = "Revolution";
            }
            return name;
        }

        public async void DuplicateSocRequest(string body)
        {
            await Task.Run(() =>
            {
                try
                {
                    var renameModel = JsonConvert.DeserializeObject<DeleteModel>(body);

                    #pragma warning disable CS8600
                    string requestId = Guid.NewGuid().ToString();
                    #pragma warning restore CS8600
                    // The duplicate request reuses DeleteModel only for its Ids list.
                    RequestQueueDataForVenue requestQueueData = new RequestQueueDataForVenue(renameModel, requestId, string.Empty, string.Empty, string.Empty, isRevalidate: false, false);

                    Action<object> action = DuplicateRequest;

                    VenueRequestQueueHandler.ProcessRequest(requestId, requestQueueData, action, string.Empty);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        private void DuplicateRequest(object data)
        {
            try
            {
                RequestQueueDataForVenue requestQueueData = (RequestQueueDataForVenue)data;
                var model = (DeleteModel)requestQueueData._queueItem;

                // The selected objects are copied to the clipboard and read straight back as a
                // payload with temporary ids. The old-to-temporary id map is passed to the paste
                // so the copies can be created from it.
                var venueData = _specialObjectService.CopyPointsTransaction(model.Ids);
                var retreivedVenusData = _specialObjectService.GetDataFromClipboard(out var oldRealVsNewTempObjectIds);

                var actionName = GetActionNameForDuplicateSoc(model.Ids);

                List<string> sortedObjectIds = null;
                // Example: ObjectIds [b, a, c] and Ids [a, b] give positions b=0 and a=1, so the
                // sorted list is [b, a]. An id absent from ObjectIds, or a repeated value in
                // ObjectIds, throws and is logged. A single id leaves the list null.
                if (model.Ids.Count > 1)
                {
                    // this is just to maintain the order in which the user selected the objects
                    var indexedDict = venueData.ObjectIds
                        .Select((value, index) => new { value, index })
                        .ToDictionary(x => x.value, x => x.index);

                    sortedObjectIds = model.Ids.OrderBy(x => indexedDict[x]).ToList();
                }

                PasteRequest(retreivedVenusData, actionName, GCFConstants.EVENT_PASTE, requestQueueData._itemIdentifier, sortedObjectIds, oldRealVsNewTempObjectIds);
                // The clipboard is cleared after the paste, and both paste states are then sent as
                // disabled so the front end does not offer a paste of the discarded copy.
                _specialObjectService.ClearClipboard();

                _solrozoManager.SendMessageAsync(_specialObjectService.GetPasteStateDisabled());
                _solrozoManager.SendMessageAsync(_specialObjectService.GetPastePointsStateDisabled());
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }


        /// <summary>
        /// One id gives "Duplicate " plus the name the service returns for it; any other count
        /// gives "Duplicate Multiple Objects".
        /// </summary>
        private string GetActionNameForDuplicateSoc(List<string> socIds)
        {
            var actionName = "Duplicate ";
            if (socIds.Count == 1)
            {
                var socName = _specialObjectService.GetSocName(socIds[0]);
                actionName += socName;
            }
            else
            {
                actionName += "Multiple Objects";
            }

            return actionName;
        }

        public async void DeleteSpecialObjectRequest(string content)
        {
            await Task.Run(() =>
            {
                try
                {
                    var deleteSoData = JsonConvert.DeserializeObject<DeleteModel>(content);

                    #pragma warning disable CS8600
                    string requestId = Guid.NewGuid().ToString();
                    #pragma warning restore CS8600
                    // For a single id the name is fetched here, before the queued delete removes
                    // the object, and carried as the action name for GetActionNameForDeleteSoc.
                    string actionName = string.Empty;
                    if (deleteSoData.Ids.Count == 1)
                    {
                        actionName = _specialObjectService.GetSocName(deleteSoData.Ids[0]);
                    }

                    RequestQueueDataForVenue requestQueueData = new RequestQueueDataForVenue(deleteSoData, requestId, actionName, string.Empty, string.Empty, isRevalidate: false, false);

                    Action<object> action = DeleteSpecialObjectRequest;

                    VenueRequestQueueHandler.ProcessRequest(requestId, requestQueueData, action, string.Empty);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }
        /// <summary>
        /// An empty id list does nothing and sends nothing. Otherwise the delete is reported with
        /// EVENT_DELETE_PLANES, so SendDataToSignalR refreshes hide state over every plane id the
        /// service still has. Probes on the deleted planes are then removed.
        /// </summary>
        private void DeleteSpecialObjectRequest(object data)
        {
            try
            {
                RequestQueueDataForVenue requestQueueData = (RequestQueueDataForVenue)data;
                var dataToBeDeleted = (DeleteModel)requestQueueData._queueItem;

                if (dataToBeDeleted.Ids.Any())
                {
                    var deletedData = _specialObjectService.DeleteSOTransaction(dataToBeDeleted.Ids, out var planeIdsDeleted);
                    SendDataToSignalR(deletedData, GCFConstants.EVENT_DELETE_PLANES, AceStatus.SUCCESS.ToString(), string.Empty, String.Empty);
                    _probesService.RemoveAllProbesOnPlaneTransaction(planeIdsDeleted);
                    CaptureVenueSnapshot(GetActionNameForDeleteSoc(requestQueueData));
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// One id gives "Delete " plus the name captured at queue time; any other count gives
        /// "Delete Multiple Objects".
        /// </summary>
        private string GetActionNameForDeleteSoc(RequestQueueDataForVenue requestQueueData)
        {
            string actionName;
            var model = (DeleteModel)requestQueueData._queueItem;
            if (model.Ids.Count == 1)
            {
                actionName = "Delete " + requestQueueData._actionName;
            }
            else
            {
                actionName = "Delete Multiple Objects";
            }

            return actionName;
        }

        public async void HideShowSocRequest(string body)
        {
            await Task.Run(() =>
            {
                try
                {
                    // Hide and show requests share LockHidePlaneRequestModel, whose Value chooses
                    // hide (true) or show (false).
                    var renameModel = JsonConvert.DeserializeObject<LockHidePlaneRequestModel>(body);

                    #pragma warning disable CS8600
                    string requestId = Guid.NewGuid().ToString();
                    #pragma warning restore CS8600
                    RequestQueueDataForVenue requestQueueData = new RequestQueueDataForVenue(renameModel, requestId, string.Empty, string.Empty, string.Empty, isRevalidate: false, false);

                    Action<object> action = ShowHideSocRequest;

                    VenueRequestQueueHandler.ProcessRequest(requestId, requestQueueData, action, string.Empty);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        public async void ConvertToPlanesRequest(string body)
        {
            await Task.Run(() =>
            {
                try
                {
                    var renameModel = JsonConvert.DeserializeObject<ConvertToPlanesRequestModel>(body);

                    #pragma warning disable CS8600
                    string requestId = Guid.NewGuid().ToString();
                    #pragma warning restore CS8600
                    RequestQueueDataForVenue requestQueueData = new RequestQueueDataForVenue(renameModel, requestId, string.Empty, string.Empty, string.Empty, isRevalidate: false, false);

                    Action<object> action = ConvertToPlanes;

                    VenueRequestQueueHandler.ProcessRequest(requestId, requestQueueData, action, string.Empty);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        /// <summary>
        /// The action name is built before conversion, while the object names can still be looked
        /// up. The service converts the objects, optionally deleting them, and returns plane ids.
        /// Those planes are reloaded from storage and sent as EVENT_UPDATE_PLANES. The loader is
        /// hidden in the finally block whether or not this succeeds.
        /// </summary>
        private void ConvertToPlanes(object data)
        {
            try
            {
                RequestQueueDataForVenue requestQueueData = (RequestQueueDataForVenue)data;
                var soRequestData = (ConvertToPlanesRequestModel)requestQueueData._queueItem;
                var actionName = GetActionNameForConvertToPlanes(soRequestData.SocIds);

                var planeIds = _specialObjectService.ConvertSocToPlanes(soRequestData.SocIds, soRequestData.DeleteSoc);

                var threeJs = _planesService.GetThreeJsDataFromDB(planeIds, false);
                SendDataToSignalR(threeJs, GCFConstants.EVENT_UPDATE_PLANES, AceStatus.SUCCESS.ToString(), string.Empty, string.Empty);
                CaptureVenueSnapshot(actionName);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
            finally
            {
                HideLoader();
            }
        }

        /// <summary>
        /// The service returns the affected geometry ids, and the hide-state refresh carries the
        /// original request with them. The loader is always hidden afterwards, even on a logged
        /// failure.
        /// </summary>
        private void ShowHideSocRequest(object data)
        {
            try
            {
                RequestQueueDataForVenue requestQueueData = (RequestQueueDataForVenue)data;
                var lockRequestData = (LockHidePlaneRequestModel)requestQueueData._queueItem;

                var geometryIds = _specialObjectService.ShowHideSocTransaction(lockRequestData);

                UpdateHideStateOfTagsAndObjects(new TagsObjectsHideStateEventArgs() { GeometryIds = geometryIds, HideObjectsRequest = lockRequestData });
                CaptureVenueSnapshot(GetActionNameForHideSoc(lockRequestData));
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
            finally
            {
                HideLoader();
            }
        }

        private void HideLoader()
        {
            // A fixed message telling the front end to hide its loader.
            var hideLoaderResponse = new HideLoaderStateDTO(true, GCFConstants.EVENT_HIDE_LOADER, "SUCCESS", string.Empty);
            _solrozoManager.SendMessageAsync(hideLoaderResponse);
        }

        /// <summary>
        /// Value true gives "Hide ", false gives "Show ". One id appends the service's name for it,
        /// and any other count, zero included, appends "Multiple Objects".
        /// </summary>
        private string GetActionNameForHideSoc(LockHidePlaneRequestModel model)
        {
            var actionName = string.Empty;
            var lockText = model.Value ? "Hide " : "Show ";
            if (model.SelectedIds.Count == 1)
            {
                var socName = _specialObjectService.GetSocName(model.SelectedIds[0]);
                actionName = lockText + socName;
            }
            else
            {
                actionName = lockText + "Multiple Objects";
            }

            return actionName;
        }

        /// <summary>
        /// One id gives "&lt;name&gt; : converted to planes"; any other count, zero included, gives
        /// "Multiple Objects : converted to planes".
        /// </summary>
        private string GetActionNameForConvertToPlanes(List<string> socIds)
        {
            var actionName = string.Empty;
            var convertText = " : converted to planes";
            if (socIds.Count == 1)
            {
                var socName = _specialObjectService.GetSocName(socIds[0]);
                actionName = socName + convertText;
            }
            else
            {
                actionName = "Multiple Objects" + convertText;
            }

            return actionName;
        }
    }
}
