/*
 * Turns front-end export requests into files and reports progress as messages sent through
 * _manager. The GCF path has two stages: the public ExportToGcf queues the request, and the
 * private overload gathers plane and tag data, merges duplicate vertices, and records the target
 * path and group and block info in _filePathCollection under the request identifier before handing
 * the GCF text to _aceCommunicator. OnExportUpdate later removes that entry, saves the returned
 * data with the extra info appended, and reports the outcome. DXF/DWG and EASE exports run in one
 * pass on a worker task, checking folder write access first. Each long operation shows the loader
 * when it starts and hides it again when it ends or fails.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Infrastructure;
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PredictionAdapter;
using PredictionDTO;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.Constants;
using PredictionDTO.FEResponse;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Groups;
using PredictionDTO.RequestsDTO;
using Utilities;
using VenueSynthesisService.Interfaces;

namespace PredictionAPIHandler.Handlers
{
    public class ExportHandler : IExportHandler
    {
        #region Private variable

        private readonly IGeometryService _planesService;
        private readonly IExportService _exportService;
        private readonly IGcfFormatter _formatter;
        private readonly ISolrozoManager _manager;
        private readonly IAceCommunicator _aceCommunicator;
        private readonly ILinesBlockService _linesBlockService;

        const string EASE_GLL_ERROR = "Some of the Arrays did not export as XGLC because the configuration is not supported in the GLL";
        const string ACCESS_ERROR = "Access to the folder is denied.";
        const string DXF_ERROR = "Export DXF failed";
        const string DWG_ERROR = "Export DWG failed";
        const string DXF_FORMAT = "DXF";
        const string EXPORT_GCF_SUCCESSFUL = "Export GCF successful.";
        const string EXPORT_GCF_FAILED = "Export GCF failed.";
        /// <summary>
        /// One stopwatch is shared by all GCF requests on this instance; when timers are on, it is
        /// restarted when queued work begins and stopped in OnExportUpdate, so the logged time
        /// spans the formatting step and the round trip through the communicator.
        /// </summary>
        Stopwatch _stopwatch = new();
        /// <summary>
        /// Keyed by request identifier, holding the target file path and the groups and block info
        /// to append. An entry is added just before the data goes to the communicator and is taken
        /// out when the matching update arrives.
        /// </summary>
        ConcurrentDictionary<string, Tuple<string, Miscellaneous>> _filePathCollection = new();

        #endregion Private variable

        public ExportHandler(IExportService exportService, IGeometryService planesService, IGcfFormatter formatter,
            ISolrozoManager manager, IAceCommunicator aceCommunicator, ILinesBlockService linesBlockService)
       {
            _planesService = planesService;
            _exportService = exportService;
            _formatter = formatter;
            _manager = manager;
            _aceCommunicator = aceCommunicator;
            _linesBlockService = linesBlockService;
        }

        #region Export Geometry

        /// <summary>
        /// Only deserializes the body, creates a new Guid as the request id and queues the private
        /// overload as the action, so the real work runs whenever the queue calls it. Because the
        /// method is async void, the caller cannot await it, and deserialization errors are only
        /// logged.
        /// </summary>
        public async void ExportToGcf(string body)
        {
            // Add the export GCF request to the queue
            await Task.Run(() => {
                try {
                    var exportRequestData = JsonConvert.DeserializeObject<ExportRequestModel>(body);
                    var requestId = Guid.NewGuid().ToString();
                    var _requestQueueData = new RequestQueueDataForVenue(exportRequestData, requestId, string.Empty, "", "", false, false);
                    var action = new Action<object>(ExportToGcf);
                    VenueRequestQueueHandler.ProcessRequest(requestId, _requestQueueData, action, "");
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, "Exception in " + System.Reflection.MethodInfo.GetCurrentMethod()?.Name);
                }
            });
        }

        private void ExportToGcf(object data)
        {
            try
            {
                if (AppSettingsHelper.RunTimers)
                {
                    _stopwatch.Restart();
                }
                SendShowLoaderSignalR(true);
                var requestModel = (RequestQueueDataForVenue)data;
                var exportRequestData = (ExportRequestModel)requestModel._queueItem;
                var planesDataRequest = exportRequestData.Planes;

                // Pass groupIds separately
                var groupIds = planesDataRequest.Where(x => x.StartsWith("b_")).ToList();
                exportRequestData.Planes.RemoveAll(x=>x.StartsWith("b_"));

                var threeJs = _planesService.GetThreeJsDataFromDB(exportRequestData.Planes, false);
                // Null plane entries are skipped, so only tags actually used by the returned
                // planes are kept.
                var groupTags = threeJs.PlaneDataCollection.Values.Where(x=>x != null).Select(x=>x.TagId).ToHashSet();

                // Traverse each groups tagIds along with parent groups.
                var concatinatedBlocks = _linesBlockService.GetTagIdsByBlockIds(groupIds);
                groupTags.UnionWith(concatinatedBlocks);

                HashSet<string> allGroupTags = new();
                // Each tag is expanded in its own new one-element set. GetParentIds grows the set
                // it is given, so passing groupTags directly would change it while it is being
                // enumerated.
                foreach (var group in groupTags)
                {
                    allGroupTags.UnionWith(GetParentIds(threeJs, new() { group }));
                }
                // Prunes threeJs.Tags to the used tags and their ancestors before formatting, so
                // the GCF carries no unrelated tags.
                RemoveKeysNotInList(threeJs.Tags, allGroupTags);
                // Segregate block info from groups
                var blockInfo = _linesBlockService.GetBlocks(groupIds);

                var gcfData = _formatter.ConvertToGcfFormat(threeJs, true, blockInfo);
                // Deduplication runs on the serialized GCF, and the groups it reads out are reused
                // in the miscellaneous section.
                gcfData = GetUniqueVerticesInGcf(gcfData, out var groups);
                var miscellaneousInfo = new Miscellaneous()
                {
                    GroupsInfo = groups,
                    BlockInfo = blockInfo
                };
                // Stored before the export call so that OnExportUpdate can find the path when the
                // result comes back for this identifier.
                _filePathCollection[requestModel._itemIdentifier] = new Tuple<string, Miscellaneous>(exportRequestData.Path, miscellaneousInfo);
                _aceCommunicator.ExportToGcf(gcfData, requestModel._itemIdentifier, OnExportUpdate);
            }
            catch (Exception ex)
            {
                SendShowLoaderSignalR(false);
                PredictionLogger.Error(ex, "Exception in " + System.Reflection.MethodInfo.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// Returns the given tag ids together with all their ancestor tags. Recursion ends once
        /// no parent outside the set is found.
        /// </summary>
        private static HashSet<string> GetParentIds(ThreeJs threeJs, HashSet<string> groupIds)
        {
            var parentIds = threeJs.Tags.Values
                .Where(x => groupIds.Contains(x.Id))
                .Select(x => x.ParentTagID)
                .ToHashSet();
            parentIds.Remove(null);
            parentIds.ExceptWith(groupIds);
            if (parentIds.Any())
            {
                groupIds.UnionWith(parentIds);
                // Recursion stops once the root tag "t_0" is among the parents just found, or when
                // no new parent is found. Each call widens groupIds in place, so the
                // caller's set grows too.
                if (!parentIds.Contains("t_0"))
                {
                    return GetParentIds(threeJs, groupIds);
                }
            }
            return groupIds;
        }

        /// <summary>
        /// Copies the keys to remove into a list first, since removing from a dictionary while
        /// enumerating its Keys would throw. An empty allowedKeys clears the whole dictionary.
        /// </summary>
        private static void RemoveKeysNotInList(Dictionary<string, Tag> dictionary, IEnumerable<string> allowedKeys)
        {
            var removableKeys = dictionary.Keys.Except(allowedKeys).ToList();
            foreach (var key in removableKeys)
            {
                dictionary.Remove(key, out _);
            }
        }

        /// <summary>
        /// Merges vertices that share coordinates and rewrites plane corners to point at the kept
        /// vertex. Example: v1 (0,0,0), v2 (1,0,0) and v3 (0,0,0); v1 and v2 are kept, v3 maps to
        /// v1, and a plane with corners [1,2,3] becomes [1,2,1].
        /// </summary>
        private string GetUniqueVerticesInGcf(string gcfData, out Dictionary<string, GcfGroup> groups)
        {
            // Deserialize to fetch unique vertices
            var gcf = JsonConvert.DeserializeObject<Gcf>(gcfData);
            // Groups are returned as they were read; only vertices and plane corners are changed
            // below.
            groups = gcf.Groups;
            // Stores unique vertices and its duplicated vertices
            var uniqueToDuplicatedVertices = new Dictionary<string, List<string>>();
            // Stores xyz with unique vertices
            var xyzToUniqueVertices = new Dictionary<string, string>();
            // Stores duplicate vertex with unique vertex
            var duplicateToUniqueVertex = new Dictionary<string, string>();
            // Vertices Sorted by numerical value as V might have V1, V11, V12, V2.
            var sortedVertices = gcf.Vertices.OrderBy(x => int.Parse(x.Id.AsSpan(PredictionConstants.New_VertexId_PlaneId_Span), NumberStyles.Integer)).ToList();
            // Numeric ordering makes the lowest-numbered vertex at each position the one that
            // survives, so the choice is stable whatever order the vertices are listed in.
            foreach (var vertex in sortedVertices)
            {
                // The key is the exact text of the coordinates, so only points whose values format
                // identically are merged; there is no distance tolerance.
                var xyz = string.Join(",", vertex.Xyz);
                // If the vertex xyz is already present in the dictionary,
                // Update the corner Ids that had same vertex Id.
                if (xyzToUniqueVertices.TryGetValue(xyz, out var uniqueVertexId))
                {
                    uniqueToDuplicatedVertices[uniqueVertexId].Add(vertex.Id);
                    duplicateToUniqueVertex[vertex.Id] = uniqueVertexId;
                }
                else
                {
                    xyzToUniqueVertices[xyz] = vertex.Id;
                    uniqueToDuplicatedVertices[vertex.Id] = new List<string>();
                }
            }
            // Vertex Ids that pass all these steps are unique
            HashSet<string> uniqueVertexIds = uniqueToDuplicatedVertices.Keys.ToHashSet();
            // Remove all other vertices except unique vertices
            gcf.Vertices.RemoveAll(x => !uniqueVertexIds.Contains(x.Id));
            // Check the planes for missing vertex Id and replace with the unique vertex Id
            foreach (var plane in gcf.Planes)
            {
                // Corners whose vertex is neither kept nor a known duplicate are dropped, so a
                // plane can end up with fewer corners than before.
                var uniqueCornerIds = new List<long>();
                foreach (var corner in plane.Corner_Ids)
                {
                    var cornerVertexId = $"v{corner}";
                    // If the corner is within the vertex, add it
                    if (uniqueVertexIds.Contains(cornerVertexId))
                    {
                        uniqueCornerIds.Add(corner);
                    }
                    else
                    {
                        // Else, search in the duplicated vertices and update the corner id with unique corner id number
                        if (duplicateToUniqueVertex.TryGetValue(cornerVertexId, out var uniqueCornerId))
                        {
                            // Recovers the number of the kept vertex from its id, using the same
                            // offset as the sort, because Corner_Ids holds numbers rather than "v"
                            // ids.
                            var newUniqueCornerId = (int.Parse(uniqueCornerId.AsSpan(PredictionConstants.New_VertexId_PlaneId_Span), NumberStyles.Integer));
                            uniqueCornerIds.Add(newUniqueCornerId);
                        }
                    }
                }
                plane.Corner_Ids = uniqueCornerIds;
            }
            //// Serialize the output to a string
            return JsonConvert.SerializeObject(gcf);
        }

        /// <summary>
        /// TryRemove means each request identifier is handled at most once, and updates with
        /// unknown ids do nothing except hide the loader in finally. On success, the communicator's
        /// Data, a blank line, a "[MISCELLANEOUS]" header and the JSON of the groups and blocks are
        /// saved to the stored path. The save task's Result is waited on and its string is passed
        /// on as the status; otherwise "FAILURE" is sent.
        /// </summary>
        private void OnExportUpdate(ACEDataStructure aceDataStructure)
        {
            try
            {
                Task<string>? filePathTask = null;
                if (_filePathCollection.TryRemove(aceDataStructure.RequestID, out var pathData))
                {
                    if (aceDataStructure.Status == AceStatus.SUCCESS)
                    {
                        var miscString = JsonConvert.SerializeObject(pathData.Item2);
                        var data = aceDataStructure.Data + "\n\n[MISCELLANEOUS]\n" + miscString;
                        filePathTask = _exportService.SaveFile(pathData.Item1, data);
                    }
                    SendResponseToFE(filePathTask != null ? filePathTask.Result : "FAILURE");
                    if (AppSettingsHelper.RunTimers)
                    {
                        _stopwatch.Stop();
                        PredictionLogger.Information("*** Total time taken (Solrozo + Ace) for Export All is: " + _stopwatch.Elapsed.TotalMilliseconds.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + System.Reflection.MethodInfo.GetCurrentMethod()?.Name);
            }
            finally
            {
                SendShowLoaderSignalR(false);
            }
        }

        private void SendResponseToFE(string status)
        {
            // Case-sensitive match on "SUCCESS"; any other status string produces the failure
            // message.
            var message = status.Equals("SUCCESS") ? EXPORT_GCF_SUCCESSFUL : EXPORT_GCF_FAILED;
            SendNotificationSignalRToFE(message, status);
        }

        /// <summary>
        /// Passes the list from the export service straight through.
        /// </summary>
        public List<AcousticExportOptionsDTO> GetAcousticsSupportedExportFormats()
        {
            return _exportService.GetAcousticsSupportedExportFormats();
        }

        #endregion Export Geometry

        #region Export Geometry (To DXF/DWG)

        /// <summary>
        /// Runs on a worker task: loader on, write-access check, project name stamped on the
        /// request, then the arrays to export are resolved. With no arrays, only a failure notice
        /// is sent. Otherwise "Export started" goes out before the export and a completion or error
        /// notice after it. Exceptions are only logged, with no notice to the front end, and
        /// finally always hides the loader.
        /// </summary>
        public async void DxfExport(string body)
        {
            await Task.Run(() =>
            {
                try
                {
                    SendShowLoaderSignalR(true);
                    var projectName = _manager.ActiveProjectName;
                    var requestData = JsonConvert.DeserializeObject<DxfExportRequestModel>(body);
                    if (FileAccessHelper.CanWriteToDirectory(requestData.Path))
                    {
                        requestData.ProjectName = projectName;
                        //Acquire Response
                        var systemGroupArrayIds = _exportService.GetSystemGroupArrayIdsToExportToDxf(requestData.Data.ExportAllGroups);
                        if (systemGroupArrayIds.Count == 0)
                        {
                            SendNotificationSignalRToFE("No valid Arrays to Export", "FAILURE");
                        }
                        else
                        {
                            SendNotificationSignalRToFE("Export started", "SUCCESS");
                            var status = _exportService.DxfExport(requestData, systemGroupArrayIds);
                            if (!status)
                            {
                                // Only an exact "DXF" format gets the DXF error; every other
                                // format value reports the DWG error.
                                var message = requestData.Data.Format == DXF_FORMAT ? DXF_ERROR : DWG_ERROR;
                                SendNotificationSignalRToFE(message, "FAILURE");
                            }
                            else
                            {
                                SendNotificationSignalRToFE("Export completed", "SUCCESS");
                            }
                        }
                    }
                    else
                    {
                        SendNotificationSignalRToFE(ACCESS_ERROR, "FAILURE");
                    }
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, "Exception in " + System.Reflection.MethodInfo.GetCurrentMethod()?.Name);
                }
                finally
                {
                    SendShowLoaderSignalR(false);
                }
            });
        }

        #endregion Export Geometry (To DXF/DWG)

        #region Export To Ease

        /// <summary>
        /// Follows the same order as DxfExport, except that the project name is passed to the
        /// service rather than set on the request.
        /// </summary>
        public async void EaseExport(string body)
        {
            await Task.Run(() =>
            {
                try
                {
                    SendShowLoaderSignalR(true);
                    var projectName = _manager.ActiveProjectName;
                    var requestData = JsonConvert.DeserializeObject<EaseExportRequestModel>(body);
                    if (FileAccessHelper.CanWriteToDirectory(requestData.Path))
                    {
                        //Acquire Response
                        var systemGroupArrayIds = _exportService.GetSystemGroupArrayIdsToExportToEaseGLL(requestData.ExportAllGroups);
                        if (systemGroupArrayIds.Count == 0)
                        {
                            SendNotificationSignalRToFE("No valid Arrays to Export", "FAILURE");
                        }
                        else
                        {
                            SendNotificationSignalRToFE("Export started", "SUCCESS");
                            var status = _exportService.EaseExport(requestData, projectName, systemGroupArrayIds, out var xGlcErrorSource);
                            // A run that returns true but lists any XGLC error sources is still
                            // reported as failed, using the same GLL message as a false status.
                            if (!status || xGlcErrorSource.Count > 0)
                            {
                                SendNotificationSignalRToFE(EASE_GLL_ERROR, "FAILURE");
                            }
                            else
                            {
                                SendNotificationSignalRToFE("Export completed", "SUCCESS");
                            }
                        }
                    }
                    else
                    {
                        SendNotificationSignalRToFE(ACCESS_ERROR, "FAILURE");
                    }
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, "Exception in " + System.Reflection.MethodInfo.GetCurrentMethod()?.Name);
                }
                finally
                {
                    SendShowLoaderSignalR(false);
                }
            });
        }

        #endregion Export To Ease

        #region Helper methods

        /// <summary>
        /// The loader message always carries a SUCCESS status; only ShowLoader changes. The send is
        /// not awaited, so its order relative to later notices rests on _manager.
        /// </summary>
        private void SendShowLoaderSignalR(bool value)
        {
            var loaderData = new ShowLoaderData() { ShowLoader = value };
            var showLoaderDTO = new ShowLoaderStateDTO(loaderData, "prediction.geometry.showloader", AceStatus.SUCCESS.ToString(), "");
            _manager.SendMessageAsync(showLoaderDTO);
        }
        /// <summary>
        /// Every notice uses the same message type; the front end tells them apart by status and
        /// message text.
        /// </summary>
        private void SendNotificationSignalRToFE(string message, string status)
        {
            var responseDTO = new FEResponseDTO("prediction.geometry.notificationmsg", status, message);
            _manager.SendMessageAsync(responseDTO);
        }

        /// <summary> Geometry supported export formats</summary>
        public Dictionary<int, string> GetGeometrySupportedExportFormats()
            => new Dictionary<int, string>() { { (int)ExportFormats.GCF, ExportFormats.GCF.ToString() } };

        #endregion Helper methods
    }

}
