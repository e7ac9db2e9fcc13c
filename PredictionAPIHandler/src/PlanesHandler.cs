/*
 * Turns front-end geometry requests into validation round trips and reports the results back.
 * Public entry points parse the request, give it a new GUID request id, queue it through
 * VenueRequestQueueHandler, and later run a worker on the queue. Workers that change planes build
 * a ThreeJs, convert it with the GCF formatter and send it to _aceCommunicator.ValidatePlanes with
 * OnUpdateValidation as the callback. The callback finds the pending RequestData by request id,
 * applies the per-event steps, sends the result through _solrozoManager and raises snapshot and
 * tag events. Some flows call validation again under the same request id before anything is sent:
 * degenerate-plane splitting, extrude reversal and pen reversal. The OnImport event enters the
 * same callback through the geometrydata event.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using PredictionAdapter;
using PredictionDTO.FEResponse;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.RequestsDTO;
using PredictionDTO.Venue;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Numerics;
using System.Reflection;
using System.Threading.Tasks;
using Utilities;
using VenueSynthesisService.Interfaces;

namespace PredictionAPIHandler.Handlers
{
    /// <summary>
    /// Each request id has entries in several concurrent dictionaries. Entries are written before
    /// validation and removed in the callback, so each instance tracks many requests at once.
    /// </summary>
    public class PlanesHandler : IPlanesHandler
    {
        /// <summary>
        /// Every corner added by AddCornerRequest gets this same id, so a ThreeJs holds at most one
        /// such new vertex; assigning it again overwrites the entry.
        /// </summary>
        private const string NEW_VERTEX_TEMP_ID = "tempv_someId";
        private readonly ISolrozoManager _solrozoManager;
        private readonly IGcfFormatter _gcfFormatter;
        private readonly IGeometryService _planesService;
        private readonly ITagsService _tagsService;
        private readonly ISpecialGeometryService _specialGeometryService;
        private readonly ILinesBlockService _linesBlockService;
        private readonly IVenueService _venueService;
        private readonly IVenueUtilityService _venueUtilityService;
        private readonly IPredictionEvents _predictionEvents;
        private readonly ISpecialObjectService _specialObjectService;
        private readonly IProbesService _probesService;
        private readonly IAceCommunicator _aceCommunicator;
        private readonly IAppSettingsService _appSettingsService;
        /// <summary>
        /// Holds the extruded geometry between the extrudeplanes callback and the
        /// extrudereverseplanes callback. It is not keyed by request id, so it always holds the
        /// most recent extrude.
        /// </summary>
        private ThreeJs _extrudedThreeJs;
        /// <summary>
        /// Holds the unique-corner import geometry between
        /// HandleImportWhenPlanesHaveDuplicateCorners and the geometrydata callback, which copies
        /// triangulation into it and then sets it back to null.
        /// </summary>
        private ThreeJs _importThreeJs;
        /// <summary>
        /// One stopwatch shared by every queued worker. A worker restarts it and the worker or the
        /// later validation callback stops it, so its timing is only meaningful while requests do
        /// not overlap.
        /// </summary>
        private readonly Stopwatch _stopwatch = new Stopwatch();
        /// <summary>
        /// Pending requests keyed by request id. Entries are added at queue time, overwritten when
        /// the worker runs, and removed exactly once by OnUpdateValidation or its catch block.
        /// </summary>
        private readonly ConcurrentDictionary<string, RequestData> _threeJsCollection = new ConcurrentDictionary<string, RequestData>();
        /// <summary>
        /// Triangulated split-off data for a request, written by HandleDegeneratedPlanes and
        /// removed by MergeIntoCoPlanerPlanes when that request's revalidation returns.
        /// </summary>
        private readonly ConcurrentDictionary<string, NonCoPlanerData> _nonCoPlanerData = new ConcurrentDictionary<string, NonCoPlanerData>();
        /// <summary>
        /// The planes that remain after the degenerate ones are removed, stored by request id so
        /// the callback can merge the revalidated triangles back into them.
        /// </summary>
        private readonly ConcurrentDictionary<string, ThreeJs> _threeJs_CoPlanerPlanes = new ConcurrentDictionary<string, ThreeJs>();
        /// <summary>
        /// Import arguments keyed by request id. The geometrydata callback and
        /// SendImportResponseAndCreateSnapshot look them up, and each path removes its entry once
        /// it has finished.
        /// </summary>
        private readonly ConcurrentDictionary<string, ImportEventArgs> _importEventArgsCollection = new ConcurrentDictionary<string, ImportEventArgs>();
        /// <summary>
        /// Events whose responses are not followed by a TagsHideAndSoloStateChanged event in
        /// UpdateHideAndSoloStateOnTagsAndObjects.
        /// </summary>
        private readonly HashSet<string> _excludeEventsFromTagsHideStateUpdate = new HashSet<string>()
        {
            "prediction.geometry.openproject",
            "prediction.geometry.geometrydata",
            "prediction.geometry.transformplanes",
            "prediction.geometry.updatevertex"
        };
        public PlanesHandler(ISolrozoManager solrozoManager, IGeometryService planeService, ISpecialGeometryService specialGeometryService, ILinesBlockService linesBlockService,
            IGcfFormatter gcfFormatter, IVenueUtilityService venueUtilityService, IPredictionEvents predictionEvents, ISpecialObjectService specialObjectService,
            IProbesService probesService, IVenueService venueService, ITagsService tagsService, IAceCommunicator aceCommunicator, IAppSettingsService appSettingsService)
        {
            _solrozoManager = solrozoManager;
            _planesService = planeService;
            _specialGeometryService = specialGeometryService;
            _linesBlockService = linesBlockService;
            _gcfFormatter = gcfFormatter;
            _venueUtilityService = venueUtilityService;
            _predictionEvents = predictionEvents;
            _tagsService = tagsService;
            _venueService = venueService;
            _specialObjectService = specialObjectService;
            _probesService = probesService;
            _aceCommunicator = aceCommunicator;
            _appSettingsService = appSettingsService;

            // Every OnImport raised on the shared events object is routed to this instance from
            // construction onward.
            _predictionEvents.OnImport += HandleOnImport;
        }

        private void HandleOnImport(object sender, EventArgs e)
        {
            ImportEventArgs args = e as ImportEventArgs;

            // Degenerate ids are worked out before the status update, because an empty list lets
            // UpdateStatusAndStatusMessage promote PARTIAL_SUCCESS to SUCCESS. The promoted status
            // decides which branch runs below.
            List<string> degeneratePlaneIdsForImport = GetDegeneratedPlaneIdsForImport(args);
            UpdateStatusAndStatusMessage(args, degeneratePlaneIdsForImport);

            // Stored before branching, because both the geometrydata validation callback and the
            // direct response path look the arguments up by RequestId.
            _importEventArgsCollection[args.RequestId] = args;

            if (!args.IsAllPlanesHasUniqueCorners)
            {
                HandleImportWhenPlanesHaveDuplicateCorners(args, degeneratePlaneIdsForImport);
            }
            else
            {
                HandleImportWhenPlanesHaveUniqueCorners(args, degeneratePlaneIdsForImport);
            }
        }

        private static void UpdateStatusAndStatusMessage(ImportEventArgs args, List<string> degeratePlaneIds)
        {
            // Example: AceStatusMessage "msg;g4", where g4 has no entry in GcfThreeJsPlaneIds. The
            // id list is empty, so the status becomes SUCCESS and the message is cleared, and the
            // import takes the success path.
            if (degeratePlaneIds.Count == 0 && args.AceStatus == AceStatus.PARTIAL_SUCCESS)
            {
                args.AceStatus = AceStatus.SUCCESS;
                args.AceStatusMessage = string.Empty;
            }
        }

        private List<string> GetDegeneratedPlaneIdsForImport(ImportEventArgs args)
        {
            // The message is read as a text segment followed by GCF plane ids, all separated by
            // ';'. "msg;g1;g2" gives ["g1","g2"], and an empty message gives no ids, since Split
            // returns one empty segment and Skip(1) drops it.
            List<string> degeneratedPlaneGcfIds = args.AceStatusMessage.Split(';').Skip(1).ToList();
            List<string> degeneratePlaneIds = [];
            foreach (string degeneratedPlaneGcfId in degeneratedPlaneGcfIds)
            {
                // Only ids that map to a ThreeJs plane id are kept; GCF ids without a mapping are
                // dropped silently.
                if (args.GcfThreeJsPlaneIds.TryGetValue(degeneratedPlaneGcfId, out string planeId))
                {
                    degeneratePlaneIds.Add(planeId);
                }
            }
            return degeneratePlaneIds;
        }

        private void HandleImportWhenPlanesHaveUniqueCorners(ImportEventArgs args, List<string> degeratePlaneIds)
        {
            // When this geometry is null, no response is sent and the stored arguments stay in
            // _importEventArgsCollection.
            if (args.ThreeJsWithUniqueCornersInPlanes != null)
            {
                // A plane counts as having loops when its Loops list is not empty. These planes
                // are sent for splitting instead of going straight into the venue.
                List<string> planeIdsWithLoops = args.ThreeJsWithUniqueCornersInPlanes.PlaneDataCollection
                                                   .Where(x => x.Value.Loops.Count > 0)
                                                   .Select(x => x.Key)
                                                   .ToList();

                if (args.AceStatus == AceStatus.SUCCESS)
                {
                    if (planeIdsWithLoops.Count > 0)
                    {
                        HandlePlanesWithLoopsOnImport(args, planeIdsWithLoops);
                    }
                    else
                    {
                        // With no loops and full success, the venue is created straight from the
                        // import and the response is sent without another validation round trip.
                        _venueService.CreateVenue(args.ThreeJsWithUniqueCornersInPlanes, null);
                        SendImportResponseAndCreateSnapshot(args.ThreeJsWithUniqueCornersInPlanes, args.RequestId, args.AceStatus.ToString(), args.AceStatusMessage);
                    }
                }
                else if (args.AceStatus == AceStatus.PARTIAL_SUCCESS)
                {
                    // For partial success, planes with loops have their loops cleared and are
                    // added to the degenerate list. This changes the caller's list, and all of
                    // them are then split and revalidated together.
                    if (planeIdsWithLoops.Count > 0)
                    {
                        ClearLoopsInPlanes(args, planeIdsWithLoops);

                        degeratePlaneIds.AddRange(planeIdsWithLoops);
                    }

                    // Statuses other than SUCCESS and PARTIAL_SUCCESS take neither branch, so
                    // nothing is sent for them.
                    HandleDegeneratedPlanes(degeratePlaneIds, args.RequestId, args.ThreeJsWithUniqueCornersInPlanes, "Action",
                        "prediction.geometry.geometrydata", args.ThreeJsWithDuplicateCornersInPlanes);
                }
            }
        }

        private void HandleImportWhenPlanesHaveDuplicateCorners(ImportEventArgs args, List<string> degeratePlaneIds)
        {
            // Kept so the geometrydata callback can copy triangulated values back into the
            // unique-corner planes and build the venue from them.
            _importThreeJs = args.ThreeJsWithUniqueCornersInPlanes;

            List<string> planeIdsWithLoops = args.ThreeJsWithUniqueCornersInPlanes.PlaneDataCollection
                                               .Where(x => x.Value.Loops.Count > 0)
                                               .Select(x => x.Key)
                                               .ToList();

            if (args.AceStatus == AceStatus.SUCCESS)
            {
                if (planeIdsWithLoops.Count > 0)
                {
                    HandlePlanesWithLoopsOnImport(args, planeIdsWithLoops);
                }
                else
                {
                    // The duplicate-corner geometry is validated under the import's request id, so
                    // OnUpdateValidation finds the stored arguments and takes the non-unique
                    // branch of the geometrydata case.
                    PlanesRequestWithoutRequestQueue(args.ThreeJsWithDuplicateCornersInPlanes, "Action", args.RequestId, "prediction.geometry.geometrydata", false);
                }
            }
            else if (args.AceStatus == AceStatus.PARTIAL_SUCCESS)
            {
                if (planeIdsWithLoops.Count > 0)
                {
                    ClearLoopsInPlanes(args, planeIdsWithLoops);

                    degeratePlaneIds.AddRange(planeIdsWithLoops);
                }

                // The duplicate-corner planes are passed along so HandleDegeneratedPlanes can add
                // them to the split set before revalidation.
                HandleDegeneratedPlanes(degeratePlaneIds, args.RequestId, args.ThreeJsWithUniqueCornersInPlanes, "Action",
                    "prediction.geometry.geometrydata", args.ThreeJsWithDuplicateCornersInPlanes);
            }
        }

        private void HandlePlanesWithLoopsOnImport(ImportEventArgs args, List<string> planeIds)
        {
            // Loops are cleared before splitting, so the split service sees only the outer
            // boundary.
            ClearLoopsInPlanes(args, planeIds);

            // Passing true marks the split as loops-only, so MergeIntoCoPlanerPlanes later leaves
            // out the "sub-divided into triangles" message.
            HandleDegeneratedPlanes(planeIds, args.RequestId, args.ThreeJsWithUniqueCornersInPlanes, "Action",
                       "prediction.geometry.geometrydata", args.ThreeJsWithDuplicateCornersInPlanes, true);
        }

        private void ClearLoopsInPlanes(ImportEventArgs args, List<string> planeIds)
        {
            foreach (var id in planeIds)
            {
                // The indexer throws for an unknown id. The callers pass ids taken from this same
                // collection, so they are always present.
                ThreeJsPlaneData value = args.ThreeJsWithUniqueCornersInPlanes.PlaneDataCollection[id];
                value.Loops.Clear();
            }
        }

        private void CreateSnapshotOnImport(ImportEventArgs args)
        {
            if (AppSettingsHelper.RunTimers)
            {
                args.Timer.Stop();
                PredictionLogger.Information("*** Total time taken by (Solrozo + Ace/ME) for Import is {0} ms", args.Timer.Elapsed.TotalMilliseconds);
            }

            _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs("Action"));

            // The acoustic-changed event is raised only when ImportOperationFrom is null or empty.
            if (string.IsNullOrEmpty(args.ImportOperationFrom))
            {
                _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs("Action"));
            }
        }

        public async void PenRequest(ThreeJs threeJs, string action)
        {
            // The plane-orientation setting picks the flow. With updateplanes the callback stores
            // the result directly; with penrequest HandlePenReqeust flips the first plane's
            // normals and revalidates before anything is sent.
            var isPlaneOrientationSettingCheck = _appSettingsService.GetPlaneOrientationSettings();

            var eventName = isPlaneOrientationSettingCheck ? "prediction.geometry.updateplanes" : "prediction.geometry.penrequest";

            GeometryRequest(threeJs, action, eventName);
        }
        public async void GeometryRequest(ThreeJs threeJs, string actionName, string eventName = "prediction.geometry.updateplanes", string actionModel = "", bool isTransformWholeVenue = false)
        {
            // This is async void, so callers cannot await it. The work is moved off the calling
            // thread, and exceptions are logged and not rethrown.
            await Task.Run(() =>
            {
                try
                {
                    var requestId = Guid.NewGuid().ToString();

                    // Recorded under the new id before queueing. The worker later overwrites this
                    // entry with the same values taken from the queued data.
                    _threeJsCollection[requestId] = new RequestData(eventName, threeJs, actionName, actionModel, isTransformWholeVenue);

                    RequestQueueDataForVenue data = new (threeJs, requestId, actionName, eventName, actionModel, false, isTransformWholeVenue);
                    Action<object> method = new Action<object>(GeometryRequestNew);
                    // The queue calls GeometryRequestNew(object) with the data when this request's
                    // turn comes.
                    VenueRequestQueueHandler.ProcessRequest(requestId, data, method);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }
        /// <summary>
        /// Skips the queue and validates on the caller's thread under the given request id. The
        /// chained flows use it so their callback finds the state stored for the original request.
        /// </summary>
        public void PlanesRequestWithoutRequestQueue(ThreeJs threeJs, string actionName, string requestId, string eventName, bool isRevalidate = false)
        {
            RequestQueueDataForVenue data = new (threeJs, requestId, actionName, eventName, "", isRevalidate);
            // The argument is typed RequestQueueDataForVenue, so overload resolution picks the
            // typed overload directly and the stopwatch is not restarted on this path.
            GeometryRequestNew(data);
        }
        /// <summary>
        /// Entry point the queue invokes. It restarts the shared stopwatch and passes the data to
        /// the typed overload.
        /// </summary>
        private void GeometryRequestNew(object data)
        {
            try
            {
                if (AppSettingsHelper.RunTimers)
                {
                    _stopwatch.Restart();
                }

                RequestQueueDataForVenue dataRequest = (RequestQueueDataForVenue)data;

                GeometryRequestNew(dataRequest);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        private void GeometryRequestNew(RequestQueueDataForVenue requestQueueData)
        {
            // _queueItem must already be a ThreeJs. Reverse, add-corner and delete-corner workers
            // replace their original queue item with one before calling this.
            var threeJs = (ThreeJs)requestQueueData._queueItem;

            RequestData requestData = new (requestQueueData._eventName, threeJs, requestQueueData._actionName, requestQueueData._actionModel, requestQueueData.IsTransformWholeVenue);
            // Recorded again here because some queued requests (reverse, corner edits) were never
            // stored at queue time. This makes sure the callback finds RequestData for every
            // validated id.
            _threeJsCollection[requestQueueData._itemIdentifier] = requestData;

            // Special geometry and blocks are updated for every event except openproject.
            if (threeJs.SpecialGeometry.Count != 0 && !requestQueueData._eventName.Equals("prediction.geometry.openproject"))
            {
                UpdateSpecialGeometry(threeJs.SpecialGeometry);
            }
            if (threeJs.Blocks.Count != 0 && !requestQueueData._eventName.Equals("prediction.geometry.openproject"))
            {
                UpdateBlocks(threeJs);
            }
            //if the requests are from planeCornerEditing(revalidate), already the temp vertex ids are updated, so no need to call this method
            if (!requestQueueData.IsRevalidate && !requestQueueData._eventName.Equals("prediction.geometry.openproject") && !requestQueueData._eventName.Equals("prediction.geometry.geometrydata"))
            {
                // Temp-id replacement is skipped for revalidations, for openproject and for
                // geometrydata, so it runs only on freshly submitted edits.
                _venueUtilityService.UpdateTempIdsInThreeJs(threeJs);
            }

            string acePlaneMessage = _gcfFormatter.ConvertToGcfFormat(threeJs);

            // The callback receives the result with this same _itemIdentifier as RequestID, which
            // is how _threeJsCollection is matched up.
            _aceCommunicator.ValidatePlanes(acePlaneMessage, requestQueueData._itemIdentifier, OnUpdateValidation);
        }

        private void UpdateBlocks(ThreeJs threeJs)
        {
            Dictionary<string, Block> blockCollection = [];

            foreach (var block in threeJs.Blocks)
            {
                string requestId = block.Value.RequestId;
                // RequestId is cleared only while TransformBlock runs and is restored right after,
                // so the block placed in the new collection keeps its original value.
                block.Value.RequestId = string.Empty;
                _linesBlockService.TransformBlock(block.Value);
                block.Value.RequestId = requestId;
                // The rebuilt dictionary is keyed by each block's Id, not by its old key. Two
                // blocks sharing an Id would make Add throw.
                blockCollection.Add(block.Value.Id, block.Value);
            }
            threeJs.Blocks = blockCollection;
        }

        private void UpdateSpecialGeometry(Dictionary<string, SpecialGeometry> specialGoPlnCollection)
        {
            foreach (SpecialGeometry speGoPlanData in specialGoPlnCollection.Values)
            {
                _specialGeometryService.UpdateSpecialGeometryTrasaction(speGoPlanData);
            }
        }

        public void TransformGeometryRequest(ThreeJs threeJs, string actionName)
        {
            // Uses the transformplanes event, so after validation the default branch stores the
            // result and the probes on these planes are removed.
            GeometryRequest(threeJs, actionName, "prediction.geometry.transformplanes");
        }
        public void TransformGeometryRequestNew(TransformGeometryDto transformGeometryDto, Transform transform, string actionName)
        {
            int dtoCount = transformGeometryDto.PlaneDataCollection.Count;
            int totalPlaneCountInMemory = _planesService.GetPlanesCountInMemory();
            // Example: a DTO with 12 planes while 12 planes are in memory gives true. This flag
            // goes through RequestData to UpdatePlanesTransaction.
            bool isTransformWholeVenue = dtoCount == totalPlaneCountInMemory;

            var threeJs = _planesService.GetThreeJsForTransform(transformGeometryDto, transform);

            GeometryRequest(threeJs, actionName, "prediction.geometry.transformplanes", "", isTransformWholeVenue);
        }

        public async void HideGeometryRequest(string body, string actionName)
        {
            await Task.Run(() =>
            {
                try
                {
                    // The id prefixes in SelectedIds decide which service handles each id in
                    // ShowHideRequest.
                    LockHidePlaneRequestModel lockHidePlaneRequestModel = JsonConvert.DeserializeObject<LockHidePlaneRequestModel>(body);
                    var requestId = Guid.NewGuid().ToString();
                    RequestQueueDataForVenue data = new (lockHidePlaneRequestModel, requestId, actionName);
                    Action<object> method = new Action<object>(ShowHideRequest);
                    VenueRequestQueueHandler.ProcessRequest(requestId, data, method);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }
        private void ShowHideRequest(object data)
        {
            try
            {
                if (AppSettingsHelper.RunTimers)
                {
                    _stopwatch.Restart();
                }

                var dataRequest = (RequestQueueDataForVenue)data;
                // Hide and show never go through validation. The three services are called in
                // order: special geometry, then blocks, then planes.
                var request = (LockHidePlaneRequestModel)dataRequest._queueItem;

                HideSpecialGeometry(request.SelectedIds, request.Value);
                HideBlocks(request.SelectedIds, request.Value);
                HidePlanes(request.SelectedIds, request.Value);

                // Only the selected ids are sent for the tag hide/solo update, not the whole
                // venue.
                _predictionEvents.FireTagsHideAndSoloStateChanged(this, new TagsObjectsHideStateEventArgs { GeometryIds = request.SelectedIds });

                if (AppSettingsHelper.RunTimers)
                {
                    _stopwatch.Stop();
                    PredictionLogger.Information("*** Total time taken by (Solrozo + Ace) for Show/Hide is {0} ms", _stopwatch.Elapsed.TotalMilliseconds);
                }

                CaptureVenueSnapshot(dataRequest._actionName);

            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
            finally
            {
                // The loader is hidden in finally, so it is cleared even when a step throws.
                HideLoader();
            }
        }

        private void HideBlocks(IEnumerable<string> ids, bool value)
        {
            // Only ids starting with "b_" are treated as blocks.
            var blockIds = ids.Where(x => x.StartsWith("b_"));
            foreach (var b in blockIds)
            {
                _linesBlockService.HideBlock(b, value);
            }
        }

        private void HidePlanes(IEnumerable<string> ids, bool value)
        {
            // Any id starting with "p" goes to the plane transaction as one batch.
            var planeIds = ids.Where(x => x.StartsWith("p"));
            _planesService.HidePlanesTransaction(planeIds, value);
        }

        private void HideSpecialGeometry(IEnumerable<string> ids, bool value)
        {
            // Only ids starting with "splgm_" are treated as special geometry.
            var speGooIds = ids.Where(x => x.StartsWith("splgm_"));
            foreach (var sGo in speGooIds)
            {
                _specialGeometryService.HideSpecialGeometry(sGo, value);
            }
        }

        public async void DeleteGeometryRequest(string body, string actionName)
        {
            await Task.Run(() =>
            {
                try
                {
                    DeleteModel request = JsonConvert.DeserializeObject<DeleteModel>(body);
                    var requestId = Guid.NewGuid().ToString();
                    RequestQueueDataForVenue data = new (request, requestId, actionName);
                    Action<object> method = new Action<object>(DeleteGeometryRequest);
                    VenueRequestQueueHandler.ProcessRequest(requestId, data, method);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }
        private void DeleteGeometryRequest(object data)
        {
            try
            {
                if (AppSettingsHelper.RunTimers)
                {
                    _stopwatch.Restart();
                }

                var dataRequest = (RequestQueueDataForVenue)data;
                var request = (DeleteModel)dataRequest._queueItem;

                DeleteSpecialGeometry(request.Ids);
                DeleteBlocks(request.Ids);

                var planeIds = request.Ids.Where(x => x.StartsWith("p")).ToList();

                // Plane deletion is a single transaction. The ThreeJs it returns is sent directly
                // with no validation round trip and an empty request id.
                var ThreeJs = _planesService.DeletePlanesTransaction(planeIds);

                // deleteplanes is not in the exclusion set, so SendToSignalR fires the hide/solo
                // update using every plane id from _specialObjectService.
                SendToSignalR(ThreeJs, "prediction.geometry.deleteplanes", AceStatus.SUCCESS.ToString(), string.Empty, string.Empty);

                if (AppSettingsHelper.RunTimers)
                {
                    _stopwatch.Stop();
                    PredictionLogger.Information("*** Total time taken by (Solrozo + Ace) for Delete is {0} ms", _stopwatch.Elapsed.TotalMilliseconds);
                }

                // Distinct keeps repeated ids in the request from being passed twice to probe
                // removal.
                _probesService.RemoveAllProbesOnPlaneTransaction(planeIds.Distinct());
                CaptureVenueSnapshot(dataRequest._actionName);

            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        private void DeleteBlocks(IEnumerable<string> ids)
        {
            var blockIds = ids.Where(x => x.StartsWith("b_"));
            _linesBlockService.DeleteBlocks(blockIds);
        }

        private void DeleteSpecialGeometry(IEnumerable<string> ids)
        {
            var speGooIds = ids.Where(x => x.StartsWith("splgm_"));
            foreach (var sGo in speGooIds)
            {
                _specialGeometryService.DeleteSpecialGeometryTrasaction(sGo);
            }
        }

        public async void ReversePlanesRequest(string body, string actionName)
        {
            await Task.Run(() =>
            {
                try
                {
                    List<string> planeIds = JsonConvert.DeserializeObject<List<string>>(body);
                    var requestId = Guid.NewGuid().ToString();
                    // The raw body is also stored as the action model alongside the parsed id
                    // list.
                    RequestQueueDataForVenue data = new (planeIds, requestId, actionName, "prediction.geometry.reverseplanes", body);
                    Action<object> method = new Action<object>(ReversePlanesRequest);
                    VenueRequestQueueHandler.ProcessRequest(requestId, data, method);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }
        /// <summary>
        /// Handles the reverse planes request.
        /// </summary>
        /// <param name="data">The queued request data.</param>
        private void ReversePlanesRequest(object data)
        {
            try
            {
                if (AppSettingsHelper.RunTimers)
                {
                    _stopwatch.Restart();
                }

                var dataRequest = (RequestQueueDataForVenue)data;
                List<string> planeIds = (List<string>)dataRequest._queueItem;

                var ThreeJs = _planesService.GetThreeJsDataFromDB(planeIds, false);

                foreach (var keyValue in ThreeJs.PlaneDataCollection)
                {
                    // For SO or converted planes, NormalDirValue is set to 0 and only
                    // ACENormalDirValue is negated. Other planes negate both, so a NormalDirValue
                    // of 1 becomes -1.
                    if (keyValue.Value.IsSOPlane || keyValue.Value.IsConvertedPlane)
                    {
                        keyValue.Value.NormalDirValue = 0;
                        keyValue.Value.ACENormalDirValue *= -1;
                    }
                    else
                    {
                        keyValue.Value.NormalDirValue *= -1;
                        keyValue.Value.ACENormalDirValue *= -1;
                    }
                }
                // The id list is replaced by the loaded geometry because the typed
                // GeometryRequestNew casts _queueItem to ThreeJs. The reverseplanes callback case
                // then stores the plane data.
                dataRequest._queueItem = ThreeJs;
                GeometryRequestNew(dataRequest);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        public string GetMaterialsRequest()
        {
            // The file is read on every call, and I/O exceptions reach the caller.
            var materials = System.IO.File.ReadAllText(FilePathHelper.GetMaterialsFilePath());
            return materials;
        }
        public async void UpdatePlaneTypeRequest(string body, string actionName)
        {
            await Task.Run(() =>
            {
                try
                {
                    var request = JsonConvert.DeserializeObject<UpdatePlaneTypeRequestModel>(body);
                    // A body that deserializes to null is dropped without a response.
                    if (request != null)
                    {
                        var requestId = Guid.NewGuid().ToString();
                        RequestQueueDataForVenue data = new (request, requestId, actionName);
                        Action<object> method = new Action<object>(UpdatePlaneTypeRequest);
                        VenueRequestQueueHandler.ProcessRequest(requestId, data, method);
                    }
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        /// <summary>
        /// Handles the update plane type request.
        /// </summary>
        /// <param name="data">The queued request data.</param>
        public void UpdatePlaneTypeRequest(object data)
        {
            try
            {
                if (AppSettingsHelper.RunTimers)
                {
                    _stopwatch.Restart();
                }

                var dataRequest = (RequestQueueDataForVenue)data;
                var request = (UpdatePlaneTypeRequestModel)dataRequest._queueItem;

                // Plane-type changes skip validation. SendSignalRToFE hides the loader and reports
                // success once the transaction has returned.
                _specialObjectService.UpdatePlaneTypeTransaction(request);
                SendSignalRToFE();

                if (AppSettingsHelper.RunTimers)
                {
                    _stopwatch.Stop();
                    PredictionLogger.Information("*** Total time taken by Solrozo for UpdatePlaneType is {0} ms", _stopwatch.Elapsed.TotalMilliseconds);
                }

                CaptureVenueSnapshot(dataRequest._actionName);

            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        private void SendSignalRToFE()
        {
            HideLoader();

            var feResponse = new FEResponseDTO("prediction.geometry.updateplanetype", "SUCCESS", string.Empty);
            _solrozoManager.SendMessageAsync(feResponse);
        }

        private void HideLoader()
        {
            var feResponse = new HideLoaderStateDTO(true, "prediction.geometry.hideloader", "SUCCESS", "");
            _solrozoManager.SendMessageAsync(feResponse);
        }

        public async void AddCornerRequest(string planeId)
        {
            // Unlike the other entry points there is no try/catch here, so a failure while
            // queueing is not logged in this method.
            await Task.Run(() =>
            {
                var requestId = Guid.NewGuid().ToString();
                RequestQueueDataForVenue data = new (planeId, requestId, string.Empty, "prediction.geometry.addnewvertex");
                Action<object> method = new Action<object>(AddCornerRequest);
                VenueRequestQueueHandler.ProcessRequest(requestId, data, method);
            });
        }

        private void AddCornerRequest(object data)
        {
            try
            {
                if (AppSettingsHelper.RunTimers)
                {
                    _stopwatch.Restart();
                }

                var dataRequest = (RequestQueueDataForVenue)data;
                var planeId = (string)dataRequest._queueItem;

                List<string> planeIds = new () { planeId };
                var ThreeJs = _planesService.GetThreeJsDataFromDB(planeIds, false);

                // The plane's vertex list is ordered. The new corner goes between its last and
                // first entries, which is the edge that closes the loop.
                List<string> vertexIds = ThreeJs.PlaneDataCollection[planeId].Value;
                ThreeJsVertex newVertex = CreateCorner(vertexIds.First(), vertexIds.Last(), ThreeJs.Vertices.Values);
                // Appended at the end so it sits between the old last vertex and the first one.
                // Example: first (0,0,0) and last (2,0,4) give a new corner at (1,0,2).
                ThreeJs.PlaneDataCollection[planeId].Value.Add(newVertex.Id);
                ThreeJs.Vertices[newVertex.Id] = newVertex;

                // The action name is set here because AddCornerRequest queued an empty one. The
                // response event stays addnewvertex, and that makes SendToSignalR fire the
                // AddCornerEvent.
                dataRequest._actionName = "Add New Corner";
                dataRequest._queueItem = ThreeJs;
                GeometryRequestNew(dataRequest);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        public async void DeleteCornerRequest(string body)
        {
            await Task.Run(() =>
            {
                try
                {
                    var request = JsonConvert.DeserializeObject<DeleteCornerRequestModel>(body);
                    var requestId = Guid.NewGuid().ToString();
                    // The raw body is stored as the action model because the deletevertex callback
                    // deserializes it again in HandleDeleteVertex.
                    RequestQueueDataForVenue data = new (request, requestId, string.Empty, "prediction.geometry.deletevertex", body);
                    Action<object> method = new Action<object>(DeleteCornerRequest);
                    VenueRequestQueueHandler.ProcessRequest(requestId, data, method);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        private void DeleteCornerRequest(object data)
        {
            try
            {
                if (AppSettingsHelper.RunTimers)
                {
                    _stopwatch.Restart();
                }

                var dataRequest = (RequestQueueDataForVenue)data;
                var request = (DeleteCornerRequestModel)dataRequest._queueItem;

                List<string> planeId = new () { request.PlaneId };
                var ThreeJs = _planesService.GetThreeJsDataFromDB(planeId, false);

                // The vertex is removed from the geometry before validation, so ACE checks the
                // plane without it. The stored transaction is run later, in the callback.
                ThreeJs.Vertices.Remove(request.VertexId, out _);
                ThreeJs.PlaneDataCollection[request.PlaneId].Value.Remove(request.VertexId);

                dataRequest._actionName = "Delete Corner";
                dataRequest._queueItem = ThreeJs;
                GeometryRequestNew(dataRequest);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        public string SaveVenueDrawingRequest(string content)
        {
            VenueDrawingDTO venueDrawingDTO = JsonConvert.DeserializeObject<VenueDrawingDTO>(content);
            // A body that deserializes to null is logged and returns null instead of a drawing id.
            if (venueDrawingDTO != null)
            {
                _planesService.SaveVenueDrawingTransaction(venueDrawingDTO);
                return venueDrawingDTO.VenueDrawingId;
            }
            else
            {
                PredictionLogger.Error("Invalid venue drawing", $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return null;
            }
        }

        private ThreeJs GetCurrentThreeJs(ThreeJs threeJs)
        {
            // Reloads the stored state for the same plane ids. The failure path uses it so the
            // front end gets back the stored geometry and not the rejected edit.
            var planeIds = threeJs.PlaneDataCollection.Keys.ToList();

            return _planesService.GetThreeJsDataFromDB(planeIds, false);
        }

        /// <summary>
        /// sends threejs api response to frondend via signalR.
        /// </summary>
        /// <param name="threeJSData">ThreeJSData type to send signalr .</param>
        /// <param name="eventName">eventname to register for events occured on ThreeJSData.</param>
        /// <param name="status">status of the event.</param>
        /// <param name="statusMessage">statusmessage explaining the status.</param>
        private void SendToSignalR(ThreeJs threeJSData, string eventName, string status, string statusMessage, string requestId)
        {
            // The tags service builds the response DTO, and that DTO is also the source of plane,
            // special-geometry and block ids for the hide/solo update.
            ThreeJsDataResponseDTO threeJsDataForFE = _tagsService.UpdateTagsInThreeJs(threeJSData, eventName, status, statusMessage, requestId);

            _solrozoManager.SendMessageAsync(threeJsDataForFE);

            if (eventName.Equals("prediction.geometry.addnewvertex"))
            {
                // Fired with null event arguments, only for add-corner responses.
                _predictionEvents.FireAddCornerEvent(this, null);
            }

            UpdateHideAndSoloStateOnTagsAndObjects(eventName, threeJsDataForFE);
        }

        private void UpdateHideAndSoloStateOnTagsAndObjects(string eventName, ThreeJsDataResponseDTO threeJsDataForFE)
        {
            if (!_excludeEventsFromTagsHideStateUpdate.Contains(eventName))
            {
                IEnumerable<string> planeIds;

                // A delete response holds only what remains from the deletion, so the full plane
                // id list is taken from _specialObjectService.
                if(eventName == "prediction.geometry.deleteplanes")
                {
                    planeIds = _specialObjectService.GetAllPlaneIds();
                }
                else
                {
                    planeIds = threeJsDataForFE.Data.PlaneDataCollection.Keys;
                }

                List<string> geometryIds = new ();

                geometryIds.AddRange(planeIds);
                geometryIds.AddRange(threeJsDataForFE.Data.SpecialGeometry.Keys);
                geometryIds.AddRange(threeJsDataForFE.Data.Blocks.Keys);

                _predictionEvents.FireTagsHideAndSoloStateChanged(this, new TagsObjectsHideStateEventArgs { GeometryIds = geometryIds });
            }
        }

        private ThreeJsVertex CreateCorner(string firstVertexId, string lastVertexId, IEnumerable<ThreeJsVertex> threeJsVertices)
        {
            ThreeJsVertex newVertex = new () { Id = NEW_VERTEX_TEMP_ID };

            // Single throws unless exactly one vertex has the id. When a plane has one vertex,
            // first and last are the same and the midpoint equals that vertex.
            var firstVertexValue = threeJsVertices.Single(x => x.Id == firstVertexId);
            var lastVertexValue = threeJsVertices.Single(x => x.Id == lastVertexId);

            List<double> midPoint = new ();
            // Coordinates are averaged one component at a time, so the result has as many
            // components as the first vertex.
            for (int i = 0; i < firstVertexValue.Value.Count; i++)
            {
                midPoint.Add((firstVertexValue.Value[i] + lastVertexValue.Value[i]) / 2);
            }
            newVertex.Value = midPoint;

            return newVertex;
        }

        private void OnUpdateValidation(ACEDataStructure aceDataStructure)
        {
            try
            {
                // A null result does nothing at all, not even hiding the loader.
                if (aceDataStructure != null)
                {
                    var requestId = aceDataStructure.RequestID;
                    // TryRemove makes sure each request is handled once. An unknown id skips
                    // straight to HideLoader.
                    if (_threeJsCollection.TryRemove(requestId, out var value))
                    {
                        string eventName = value.EventName;
                        string statusMessage = string.Empty;
                        string status = aceDataStructure.Status.ToString();
                        // Taken before any update, so UpdateStatusAndStatusMessage can compare the
                        // original plane count with the number of planes removed as invalid.
                        int planeIdsCountFromInput = value.ThreeJs.PlaneDataCollection.Count;

                        var tempPlaneIdsMapping = aceDataStructure.TempPlaneIdsMapping;

                        var planeIdsRemovedFromInput = new HashSet<string>();

                        if (aceDataStructure.Status == AceStatus.SUCCESS || aceDataStructure.Status == AceStatus.PARTIAL_SUCCESS)
                        {
                            if (value.ThreeJs != null)
                            {
                                // Returns the ids of planes dropped as invalid, which later decide
                                // between FAILURE and partial success.
                                planeIdsRemovedFromInput = _venueUtilityService.UpdateWithACEOutputAndRemoveInvalidPlanes(aceDataStructure, value.ThreeJs, eventName);
                                status = aceDataStructure.Status.ToString();
                                var statusMessageFromAce = aceDataStructure.StatusMessage;
                                string[]? degenPlanesFromAce = null;
                                if (!string.IsNullOrEmpty(statusMessageFromAce))
                                {
                                    // Same format as on import: the first segment is the message
                                    // text and the rest are degenerate plane ids.
                                    degenPlanesFromAce = statusMessageFromAce.Split(';');
                                }

                                // Runs before the degeneracy handling, so triangles from a split
                                // revalidation are merged back into the planes kept under this
                                // request id.
                                MergeIntoCoPlanerPlanes(requestId, ref statusMessage, value, eventName);

                                // Pen and extrude results are skipped here because they are
                                // validated again through a chained request, which does this
                                // handling itself.
                                if (eventName != "prediction.geometry.penrequest" && eventName != "prediction.geometry.extrudeplanes")
                                {
                                    if (aceDataStructure.Status == AceStatus.PARTIAL_SUCCESS)
                                    {
                                        List<string> degeneratePlaneIds = degenPlanesFromAce.Skip(1).ToList();
                                        _planesService.HandleDegenerateResponse(degeneratePlaneIds, ref statusMessage, eventName, value.ThreeJs);
                                    }
                                    else if (_planesService.GetDegeneratedPlaneIds().Count > 0)
                                    {
                                        _planesService.ResetDegeneratePlanes(value.ThreeJs);
                                    }
                                }

                                switch (eventName)
                                {
                                    case "prediction.geometry.deletevertex":
                                        HandleDeleteVertex(value);
                                        break;
                                    case "prediction.geometry.reverseplanes":
                                        _planesService.UpdatePlanesTransaction(value.ThreeJs.PlaneDataCollection.Values);
                                        break;
                                    case "prediction.geometry.extrudeplanes":
                                        HandleExtrude(requestId, value);
                                        break;
                                    case "prediction.geometry.extrudereverseplanes":
                                        // The event name changes to updateplanes here, so every
                                        // check below and the response treat this as an
                                        // updateplanes result.
                                        eventName = HandleReverseInExtrude(value);
                                        break;
                                    case "prediction.geometry.penrequest":
                                        HandlePenReqeust(requestId, value);
                                        break;
                                    case "prediction.geometry.geometrydata":
                                        // The indexer throws when the import arguments are
                                        // missing. The outer catch then removes both entries for
                                        // this id.
                                        ImportEventArgs args = _importEventArgsCollection[requestId];

                                        if (args.IsAllPlanesHasUniqueCorners)
                                        {
                                            _venueService.CreateVenue(value.ThreeJs, null);
                                        }
                                        else
                                        {
                                            foreach (var plane in value.ThreeJs.PlaneDataCollection)
                                            {
                                                // Triangulation from the validated duplicate-corner
                                                // planes is copied onto the matching unique-corner
                                                // planes kept since import began.
                                                _importThreeJs.PlaneDataCollection[plane.Key].TriangulatedValues = plane.Value.TriangulatedValues;
                                            }

                                            foreach (var planeId in planeIdsRemovedFromInput)
                                            {
                                                // Planes ACE rejected are dropped from the import
                                                // before the venue is built.
                                                _importThreeJs.PlaneDataCollection.Remove(planeId, out _);
                                            }

                                            _venueService.CreateVenue(_importThreeJs, null);
                                            // Replaced so the response sent below carries the full
                                            // unique-corner import and not only the validated
                                            // subset.
                                            value.ThreeJs = _importThreeJs;
                                        }

                                        _solrozoManager.SendProgressToFE(90);
                                        break;
                                    default:
                                        // Every event without its own case, including updateplanes
                                        // and transformplanes, is stored through this transaction.
                                        _planesService.UpdatePlanesTransaction(value.ThreeJs, eventName, value.IsTransformWholeVenue);
                                        break;
                                }

                                if (eventName != "prediction.geometry.penrequest" && eventName != "prediction.geometry.extrudeplanes" && aceDataStructure.Status == AceStatus.PARTIAL_SUCCESS)
                                {
                                    // A partial success is reported to the front end as SUCCESS.
                                    // The degenerate planes are re-read from their IsDegenarate
                                    // flags, and the first segment of the ACE message becomes the
                                    // error tray text.
                                    status = AceStatus.SUCCESS.ToString();
                                    List<string> degeneratePlaneIds = value.ThreeJs.PlaneDataCollection
                                        .Where(x => x.Value.IsDegenarate == 1)
                                        .Select(x => x.Key)
                                        .ToList();

                                    _planesService.UpdateDegenaratedPlaneIdsAndErrorTray(degeneratePlaneIds, degenPlanesFromAce[0]);
                                }

                                // The match is case-insensitive and checks the start of the name,
                                // so any action whose name begins with "Updated Plane corner"
                                // refreshes the property panels of its planes.
                                if (value.ActionName.StartsWith("Updated Plane corner", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    RefreshProperties(value.ThreeJs.PlaneDataCollection.Keys);
                                }
                            }
                            // Pen and extrude send nothing here, because their chained
                            // revalidation makes the callback that sends the response.
                            if (!eventName.Equals("prediction.geometry.extrudeplanes") && !eventName.Equals("prediction.geometry.penrequest"))
                            {
                                // May turn status into FAILURE when every input plane was removed.
                                // The two failure blocks below depend on that.
                                UpdateStatusAndStatusMessage(eventName, ref statusMessage, ref status, planeIdsCountFromInput, planeIdsRemovedFromInput);

                                if (status == "FAILURE")
                                {
                                    // On failure, plane ids from the temp mapping (keys starting
                                    // with "p") are reloaded from storage before sending, so the
                                    // front end gets the stored geometry back.
                                    var ids = tempPlaneIdsMapping.Keys.Where(x => x.StartsWith("p")).ToList();
                                    if (ids.Count() > 0)
                                    {
                                        value.ThreeJs = _planesService.GetThreeJsDataFromDB(ids, false);
                                    }
                                }

                                SendToSignalR(value.ThreeJs, eventName, status, statusMessage, requestId);
                                if (status == "FAILURE")
                                {
                                    // After the failure response is sent, the property panels for
                                    // those planes are refreshed as well.
                                    var ids = tempPlaneIdsMapping.Keys.Where(x => x.StartsWith("p")).ToList();
                                    if (ids.Count() > 0)
                                    {
                                        RefreshProperties(ids);
                                    }
                                }

                                if (AppSettingsHelper.RunTimers)
                                {
                                    _stopwatch.Stop();
                                    var elapsedTime = _stopwatch.Elapsed.TotalMilliseconds;
                                    // For imports, the import's own timer is logged instead of the
                                    // shared stopwatch.
                                    if (eventName.Equals("prediction.geometry.geometrydata"))
                                    {
                                        ImportEventArgs args = _importEventArgsCollection[requestId];
                                        elapsedTime = args.Timer.Elapsed.TotalMilliseconds;
                                    }
                                    PredictionLogger.Information("*** Total time taken by (Solrozo + Ace) for event type {0} is {1} ms", value.ActionName, elapsedTime);
                                }

                                // Editing vertices or transforming planes removes every probe on
                                // the affected planes.
                                if (eventName.Equals("prediction.geometry.updatevertex") ||
                                    eventName.Equals("prediction.geometry.addnewvertex") ||
                                    eventName.Equals("prediction.geometry.deletevertex") ||
                                    eventName.Equals("prediction.geometry.transformplanes"))
                                {
                                    _probesService.RemoveAllProbesOnPlaneTransaction(value.ThreeJs.PlaneDataCollection.Keys);
                                }

                                // Import snapshots are always labelled "Action", whatever action
                                // name was recorded.
                                string actionName = eventName.Equals("prediction.geometry.geometrydata") ? "Action" : value.ActionName;

                                // A snapshot is captured only when the final status is SUCCESS, so
                                // a FAILURE computed above leaves the snapshot history unchanged.
                                if (status == "SUCCESS")
                                {
                                    CaptureVenueSnapshot(actionName);
                                }

                                if (eventName.Equals("prediction.geometry.geometrydata"))
                                {
                                    // Import cleanup: the stored arguments are removed, the
                                    // acoustic event is raised unless ImportOperationFrom is set,
                                    // and _importThreeJs is cleared.
                                    if (_importEventArgsCollection.TryRemove(requestId, out ImportEventArgs args))
                                    {
                                        if (string.IsNullOrEmpty(args.ImportOperationFrom))
                                        {
                                            _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs("Action"));
                                        }

                                        args = null;
                                    }

                                    _importThreeJs = null;
                                }
                            }
                        }
                        else
                        {
                            // The third segment of the event name is the display-name key:
                            // "prediction.geometry.transformplanes" gives "transformplanes". When
                            // no display name exists, the message stays empty.
                            if (PredictionConstants.EventTypeDisplayNames.TryGetValue(eventName.Split('.')[2], out string displayName))
                            {
                                statusMessage = $"{displayName} failed. ";
                            }

                            // On failure, the stored state of the same planes is sent back, so the
                            // front end drops the rejected change.
                            value.ThreeJs = GetCurrentThreeJs(value.ThreeJs);
                            SendToSignalR(value.ThreeJs, eventName, aceDataStructure.Status.ToString(), statusMessage, requestId);

                            PredictionLogger.Error($"{displayName} failed. ");
                        }
                    }

                    // The loader is hidden for every non-null result, including ids that had no
                    // pending request.
                    HideLoader();
                }
            }
            catch (Exception ex)
            {
                // Both dictionaries are cleared for this id so a failed callback leaves no stale
                // request or import state.
                _threeJsCollection.TryRemove(aceDataStructure?.RequestID, out _);
                _importEventArgsCollection.TryRemove(aceDataStructure?.RequestID, out _);
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        private void UpdateStatusAndStatusMessage(string eventName, ref string statusMessageToFe, ref string statusToFe,
                                                                    int planeIdsCountInInput, HashSet<string> planeIdsRemovedFromInput)
        {
            // Imports are excluded, since their removed planes are handled in the geometrydata
            // case.
            if (eventName != "prediction.geometry.geometrydata")
            {
                int planeIdCountRemoved = planeIdsRemovedFromInput.Count;
                if (planeIdCountRemoved > 0)
                {
                    // Example: with 5 input planes, removing 5 gives FAILURE and "Last operation
                    // failed.", while removing 2 keeps the status and reports partial success.
                    if (planeIdCountRemoved == planeIdsCountInInput)
                    {
                        statusToFe = "FAILURE";
                        statusMessageToFe = "Last operation failed. ";
                    }
                    else
                    {
                        statusMessageToFe = "Last operation partially successful.";
                    }
                }
            }
        }

        private void RefreshProperties(IEnumerable<string> planeIds)
        {
            var feResponse = new PropertyReloadResponseDTO(planeIds, "prediction.geometry.planepropertiesupdated", "SUCCESS", "");
            _solrozoManager.SendMessageAsync(feResponse);
        }

        private void HandleDegeneratedPlanes(List<string> degeratePlaneIds, string reqId, ThreeJs threeJs,
            string actionName, string eventName, ThreeJs threeJsWithDuplicateCorners, bool hasOnlyLoops = false)
        {
            // The degenerate planes are split into triangles. The returned data keeps the
            // loops-only flag that MergeIntoCoPlanerPlanes reads later.
            var nonCoPlanerData = _planesService.SplitNonCoPlanerPlanesIntoTriangles(degeratePlaneIds, threeJs, eventName, hasOnlyLoops);


            if (eventName == "prediction.geometry.geometrydata" && threeJsWithDuplicateCorners != null)
            {
                foreach (var plane in threeJsWithDuplicateCorners.PlaneDataCollection)
                {
                    // For imports, duplicate-corner planes and vertices are added to the split
                    // set. TryAdd keeps any entry the split already made for the same key.
                    nonCoPlanerData.ThreeJs.PlaneDataCollection.TryAdd(plane.Key, plane.Value);
                }

                foreach (var vertex in threeJsWithDuplicateCorners.Vertices)
                {
                    nonCoPlanerData.ThreeJs.Vertices.TryAdd(vertex.Key, vertex.Value);
                }
            }

            // Both dictionaries are filled before validation starts, so the entries are there
            // whenever the callback for this request id arrives.
            _nonCoPlanerData[reqId] = nonCoPlanerData;
            // Only the planes that need no split are left in threeJs. The callback merges the
            // revalidated triangles back into them.
            RemoveNonCoPlanerPlanesInThreeJs(degeratePlaneIds, threeJs);
            _threeJs_CoPlanerPlanes[reqId] = threeJs;
            // The split set is revalidated under the original request id with the revalidate flag
            // set. This replaces the stored RequestData for that id and skips temp-id updates.
            PlanesRequestWithoutRequestQueue(nonCoPlanerData.ThreeJs, actionName, reqId, eventName, true);
        }

        private void MergeIntoCoPlanerPlanes(string reqId, ref string statusMessageToFe, RequestData value, string eventName)
        {
            if (_threeJs_CoPlanerPlanes.TryRemove(reqId, out ThreeJs coPlanerPlanesFromMemory))
            {
                foreach (var planeDataFromInput in value.ThreeJs.PlaneDataCollection)
                {
                    // TryAdd keeps planes already present in the stored geometry when a
                    // revalidated plane has the same key.
                    coPlanerPlanesFromMemory.PlaneDataCollection.TryAdd(planeDataFromInput.Key, planeDataFromInput.Value);
                }

                // From this point the callback works on the merged geometry, not only on the
                // revalidated subset.
                value.ThreeJs = coPlanerPlanesFromMemory;

                if (_nonCoPlanerData.TryRemove(reqId, out NonCoPlanerData nonCoPlanerdata))
                {
                    // Loops-only splits produce no message. Real non-coplanar splits tell the user
                    // the planes were subdivided.
                    if (!nonCoPlanerdata.HasOnlyLoops)
                    {
                        statusMessageToFe = "Non coplanar planes have been sub-divided into triangles for compatibility";
                    }
                }
            }
        }

        private void RemoveNonCoPlanerPlanesInThreeJs(List<string> degeratedPlaneIds, ThreeJs value)
        {
            foreach (var planeId in degeratedPlaneIds)
            {
                // Ids not in the collection are skipped without error.
                value.PlaneDataCollection.Remove(planeId, out _);
            }
        }

        private void SendImportResponseAndCreateSnapshot(ThreeJs threeJs, string requestId, string status, string statusMessage)
        {
            ThreeJsDataResponseDTO threeJsDataForFE = _tagsService.UpdateTagsInThreeJs(threeJs, "prediction.geometry.geometrydata", status, statusMessage, requestId);
            // Progress is set to 90 before the geometry is sent, matching the validated import
            // path.
            _solrozoManager.SendProgressToFE(90);
            _solrozoManager.SendMessageAsync(threeJsDataForFE);

            // The snapshot and the acoustic event happen only if the import arguments are still
            // stored, so a second call for the same id does nothing more.
            if (_importEventArgsCollection.TryRemove(requestId, out ImportEventArgs args))
            {
                CreateSnapshotOnImport(args);
            }
        }
        private void HandleDeleteVertex(RequestData value)
        {
            // The action model holds the original delete-corner request body.
            DeleteCornerRequestModel request = JsonConvert.DeserializeObject<DeleteCornerRequestModel>(value.ActionModel);
            _planesService.DeleteCornerTransaction(value.ThreeJs, request);
            // The delete-corner transaction runs first, then the validated geometry is stored with
            // whole-venue transform set to false.
            _planesService.UpdatePlanesTransaction(value.ThreeJs, "prediction.geometry.deletevertex", false);
        }

        public void HandleOpenProject(ThreeJs threeJs, Dictionary<string, LinkedList<TreeViewItem>> venueTreeViewItemsRepository, string requstId)
        {
            // Progress goes to 40 before the venue is built, 70 after, and 90 just before the
            // response.
            _solrozoManager.SendProgressToFE(40);

            _venueService.CreateVenueTransaction(threeJs, venueTreeViewItemsRepository);

            _solrozoManager.SendProgressToFE(70);

            string statusMessage = string.Empty;

            string eventName = "prediction.geometry.openproject";

            // Planes already flagged degenerate in the loaded project go to the error tray instead
            // of being revalidated.
            List<string> degeneratePlaneIds = threeJs.PlaneDataCollection
                                                   .Where(x => x.Value.IsDegenarate == 1)
                                                   .Select(x => x.Key)
                                                   .ToList();

            if (degeneratePlaneIds.Count != 0)
            {
                _planesService.UpdateDegenaratedPlaneIdsAndErrorTray(degeneratePlaneIds, "Invalid plane(s) found");

                if (PredictionConstants.EventTypeDisplayNames.TryGetValue(eventName.Split('.')[2], out string displayName))
                {
                    // The status stays SUCCESS; only the message says the open was partial.
                    statusMessage = displayName + " partially successful. Please check the Global Error tray for more details";
                }
            }

            _solrozoManager.SendProgressToFE(90);

            // openproject is in the exclusion set, so this response fires no hide/solo update.
            SendToSignalR(threeJs, eventName, "SUCCESS", statusMessage, requstId);

            CaptureVenueSnapshot("Open Project");
        }

        private string HandleReverseInExtrude(RequestData value)
        {
            foreach (var normalExtruded in value.ThreeJs.PlaneDataCollection.Values)
            {
                // Reversed planes returned by validation replace their entries in the extruded
                // geometry, keyed by plane Id.
                _extrudedThreeJs.PlaneDataCollection[normalExtruded.Id] = normalExtruded;
            }

            value.ThreeJs = _extrudedThreeJs;
            // From here the result is treated as a plain plane update, and the caller uses the
            // returned name for the response.
            var eventName = "prediction.geometry.updateplanes";

            _planesService.UpdatePlanesTransaction(value.ThreeJs, eventName, false);
            return eventName;
        }

        private void HandleExtrude(string reqId, RequestData value)
        {
            _extrudedThreeJs = value.ThreeJs;
            // Each plane's normal is compared with the direction from the plane's centre to the
            // centre of the extrusion's bounding box.
            var boxCenter = GetBoxCenter(_extrudedThreeJs);
            var reversePlaneIds = GetPlaneIdsToBeReversedWhileExtruding(boxCenter);
            var threeJs = GetReverseThreeJsInExtrude(reversePlaneIds);
            // Validated again under the same request id with the extrudereverseplanes event, even
            // when no plane needs reversing. That second callback sends the response.
            PlanesRequestWithoutRequestQueue(threeJs, value.ActionName, reqId, "prediction.geometry.extrudereverseplanes", true);
        }

        private ThreeJs GetReverseThreeJsInExtrude(IEnumerable<string> reversePlaneIds)
        {
            ThreeJs threeJs = new ();
            foreach (var planeId in reversePlaneIds)
            {
                // The plane object is shared with _extrudedThreeJs, so negating its normals here
                // also changes the stored extrusion.
                ThreeJsPlaneData planeData = _extrudedThreeJs.PlaneDataCollection[planeId];
                planeData.NormalDirValue *= -1;
                planeData.ACENormalDirValue *= -1;

                foreach (var vertexId in planeData.Value)
                {
                    // Vertices shared by several reversed planes are added only once.
                    if (!threeJs.Vertices.ContainsKey(vertexId))
                    {
                        threeJs.Vertices.TryAdd(vertexId, _extrudedThreeJs.Vertices[vertexId]);
                    }
                }

                threeJs.PlaneDataCollection[planeId] = planeData;
            }
            // Tags are copied so the reversal request keeps the extrusion's tags.
            threeJs.Tags = _extrudedThreeJs.Tags;
            return threeJs;
        }

        private IEnumerable<string> GetPlaneIdsToBeReversedWhileExtruding(ThreeJsVertex boxCenter)
        {
            List<string> reversePlaneIds = new ();
            foreach (ThreeJsPlaneData planeData in _extrudedThreeJs.PlaneDataCollection.Values)
            {
                List<ThreeJsVertex> planeVertices = new ();
                foreach (var vertexId in planeData.Value)
                {
                    planeVertices.Add(_extrudedThreeJs.Vertices[vertexId]);
                }

                var planeCenter = GetPlaneCenter(planeVertices);
                // A result of -1 means the normal points away from the box centre. Those planes
                // are reversed so their normals point inward.
                int signOfDot = FindNormalDirByPointDirectionOnPlaneNormal(planeData.Normals, planeCenter, boxCenter);

                if (signOfDot == -1)
                {
                    reversePlaneIds.Add(planeData.Id);
                }
            }
            return reversePlaneIds;
        }

        private ThreeJsVertex GetBoxCenter(ThreeJs threeJs)
        {
            List<double> XCoords = new ();
            List<double> YCoords = new ();
            List<double> ZCoords = new ();

            // Every vertex must have at least three coordinates. An empty vertex set makes Min
            // throw.
            foreach (var vertex in threeJs.Vertices.Values)
            {
                XCoords.Add(vertex.Value[0]);
                YCoords.Add(vertex.Value[1]);
                ZCoords.Add(vertex.Value[2]);
            }

            var XMinValue = XCoords.Min();
            var XMaxValue = XCoords.Max();
            var YMinValue = YCoords.Min();
            var YMaxValue = YCoords.Max();
            var ZMinValue = ZCoords.Min();
            var ZMaxValue = ZCoords.Max();

            // This is the centre of the bounding box, not the average of the vertices. For x
            // values 0, 2 and 10 it gives 5.
            var xMean = (XMinValue + XMaxValue) / 2;
            var yMean = (YMinValue + YMaxValue) / 2;
            var zMean = (ZMinValue + ZMaxValue) / 2;

            ThreeJsVertex boxCenter = new () { Value = new List<double>() { xMean, yMean, zMean } };
            return boxCenter;
        }

        private ThreeJsVertex GetPlaneCenter(IEnumerable<ThreeJsVertex> vertices)
        {
            double sumX = 0, sumY = 0, sumZ = 0;
            // This is the arithmetic mean of the corners. With zero vertices the division gives
            // NaN.
            int totalVertices = vertices.Count();
            foreach (var vertex in vertices)
            {
                sumX += vertex.Value[0];
                sumY += vertex.Value[1];
                sumZ += vertex.Value[2];
            }
            ThreeJsVertex planeCenter = new () { Value = new List<double>() { sumX / totalVertices, sumY / totalVertices, sumZ / totalVertices } };
            return planeCenter;
        }

        private int FindNormalDirByPointDirectionOnPlaneNormal(double[] normal, ThreeJsVertex planeCenter, ThreeJsVertex boxCenter)
        {
            // Both vectors are narrowed to float before the dot product is taken.
            Vector3 normalVector = new ((float)normal[0], (float)normal[1], (float)normal[2]);

            Vector3 plane = new ((float)planeCenter.Value[0], (float)planeCenter.Value[1], (float)planeCenter.Value[2]);
            Vector3 boxCtr = new ((float)boxCenter.Value[0], (float)boxCenter.Value[1], (float)boxCenter.Value[2]);

            Vector3 boxPlaneDifferenceVector = Vector3.Subtract(boxCtr, plane);

            //find dot product to determine at which direction two vectors are pointing
            float dotProduct = Vector3.Dot(normalVector, boxPlaneDifferenceVector);
            // A dot product of exactly zero, which happens when the box centre lies in the plane,
            // counts as pointing inward, so that plane is not reversed.
            if (dotProduct >= 0)
            {
                return 1;
            }
            return -1;
        }

        private void CaptureVenueSnapshot(string actionName)
        {
            // Every snapshot goes through the venue-changed event with the action name as its
            // label.
            _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(actionName));
        }

        private void HandlePenReqeust(string reqId, RequestData value)
        {
            var statusMessage = string.Empty;
            // An empty result cannot be reversed, so a failure response is sent instead.
            if (!value.ThreeJs.PlaneDataCollection.Any())
            {
                PredictionLogger.Error("PlaneDataCollection is empty in HandlePenReqeust for reqId: {@reqId}", reqId);
                SendFailureResponseToFE();
                return;
            }

            var firstPlaneData = value.ThreeJs.PlaneDataCollection.First().Value;
            // The else branch runs only when the first plane is both an SO plane and a converted
            // plane.
            if (!firstPlaneData.IsSOPlane || !firstPlaneData.IsConvertedPlane)
            {
                firstPlaneData.NormalDirValue *= -1;
                firstPlaneData.ACENormalDirValue *= -1;
                // The first plane's normals are negated and the geometry is revalidated as
                // updateplanes under the same request id. That callback stores the result and
                // sends the response.
                PlanesRequestWithoutRequestQueue(value.ThreeJs, value.ActionName, reqId, "prediction.geometry.updateplanes", true);
            }
            else
            {
                statusMessage = firstPlaneData.Id;
                // In this branch nothing is sent to the front end; the rejection is only logged.
                PredictionLogger.Error("SO planes found in pen request. So rejecting it. SO Plane id: {@soPlaneId}", statusMessage);
            }
        }

        private void SendFailureResponseToFE()
        {
            var feResponse = new FEResponseDTO("prediction.geometry.predictionoperationfailed", "FAILURE", "Last operation failed. ", null);
            _solrozoManager.SendMessageAsync(feResponse);
        }

        public async void AutoFixWarpedPlanesRequest(string body, string actionName)
        {
            await Task.Run(() =>
            {
                try
                {
                    var planeIds = JsonConvert.DeserializeObject<List<string>>(body);
                    var requestId = Guid.NewGuid().ToString();
                    // Queued with the updateplanes event, which later carries through
                    // HandleDegeneratedPlanes into the chained revalidation.
                    RequestQueueDataForVenue data = new (planeIds, requestId, actionName, "prediction.geometry.updateplanes");
                    Action<object> method = new Action<object>(AutoFixWarpedPlanesRequest);
                    VenueRequestQueueHandler.ProcessRequest(requestId, data, method);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        private void AutoFixWarpedPlanesRequest(object data)
        {
            try
            {
                if (AppSettingsHelper.RunTimers)
                {
                    _stopwatch.Restart();
                }

                var dataRequest = (RequestQueueDataForVenue)data;
                var planeIds = (List<string>)dataRequest._queueItem;

                var ThreeJs = _planesService.GetThreeJsDataFromDB(planeIds.ToList(), false);
                foreach (var planeData in ThreeJs.PlaneDataCollection.Values)
                {
                    // The degenerate flags are cleared before splitting, so the revalidated
                    // triangles start without them.
                    planeData.IsDegenarate = 0;
                }

                // Every requested id is treated as degenerate and split. Passing null means no
                // duplicate-corner planes are added, and because loops-only is false the response
                // includes the subdivision message.
                HandleDegeneratedPlanes(planeIds, dataRequest._itemIdentifier, ThreeJs, dataRequest._actionName, dataRequest._eventName, null);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }
    }
}
