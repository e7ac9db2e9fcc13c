/*
 * Keeps plane and vertex ids consistent in the in-memory ThreeJs geometry model.
 * UpdateTempIdsInThreeJs gives every vertex not keyed "v..." and every plane not keyed "p..." a
 * fresh "tmp_" id from one shared counter. It rewrites all references and then re-keys the
 * collections. UpdateWithACEOutputAndRemoveInvalidPlanes deserializes ACE output and copies
 * triangulation and normals onto matching planes. It drops planes with missing or incomplete
 * triangulation or reported as invalid, and trims their ids from the status message. The counter
 * lives per instance and is never reset.
 */
using Infrastructure;
using Newtonsoft.Json;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Venue;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;

namespace VenueSynthesisService.Interfaces
{
    public class VenueUtilityService : IVenueUtilityService
    {
        /// <summary>
        /// Boundary between permanent and temporary numeric ids. GetTriangulatedData treats corner
        /// ids below it as "v" ids and ids at or above it as "tmp_" ids.
        /// </summary>
        private const int TEMP_PLANE_VERTEX_ID_COUNT_STARTS_AT = 5000000;
        
        /// <summary>
        /// Shared by GetNextPlaneID and GetNextVertexID, so planes and vertices renamed by this
        /// instance never share a numeric suffix.
        /// </summary>
        private long _tempPlaneOrVertexIdCount =  TEMP_PLANE_VERTEX_ID_COUNT_STARTS_AT;

        public void UpdateTempIdsInThreeJs(ThreeJs threeJS)
        {
            // Both maps are keyed by the old id, and each value pairs the new tmp_ id with the
            // object that now carries it.
            var mapTempVertices = new Dictionary<string, KeyValuePair<string, ThreeJsVertex>>();
            var mapPlanes = new Dictionary<string, KeyValuePair<string, ThreeJsPlaneData>>();

            // The order matters. Plane updates read the vertex map, and the collections are
            // re-keyed only after every reference has been rewritten under the old keys.
            UpdateTempVertices(threeJS, mapTempVertices);
            UpdateTempPlanes(threeJS, mapTempVertices, mapPlanes);
            UpdatePlanesVerticesCollection(threeJS, mapTempVertices, mapPlanes);
            UpdatePlaneIdsInVenueDrawings(threeJS.VenueDrawings.Values, mapPlanes);
        }

        public HashSet<string> UpdateWithACEOutputAndRemoveInvalidPlanes(ACEDataStructure aceDataStructure, ThreeJs threeJs, string eventName = "")
        {
            HashSet<string> planeIdsRemovedFromThreeJs = new();

            // When the JSON gives no object, or the model has no planes, nothing is changed and an
            // empty set is returned.
            var gcf = JsonConvert.DeserializeObject<Gcf>(aceDataStructure.Data);

            if (gcf is not null && threeJs.PlaneDataCollection.Count != 0)
            {
                // Planes rejected by ACE are removed and recorded here first. The status-message
                // pass then spares any plane ACE triangulated correctly.
                HashSet<string> validACEPlaneIds = UpdateWithAceOutput(threeJs, gcf, eventName, planeIdsRemovedFromThreeJs);

                RemoveInvalidPlanesFromInput(aceDataStructure, threeJs, validACEPlaneIds, planeIdsRemovedFromThreeJs);
            }

            return planeIdsRemovedFromThreeJs;
        }

        private void RemoveInvalidPlanesFromInput(ACEDataStructure aceDataStructure, ThreeJs threeJs, HashSet<string> validACEPlaneIds, HashSet<string> planeIdsRemovedFromThreeJs)
        {
            // Only a PROCESS_ERROR status carries plane ids. Its message is split on ';', the
            // first segment is skipped as the message text, and the remaining segments are taken
            // as plane ids.
            if (aceDataStructure.Status == AceStatus.PROCESS_ERROR)
            {
                string[] statusMessage = aceDataStructure.StatusMessage.Split(';');

                IEnumerable<string> statuilMesagePlaneIds = statusMessage.Skip(1);
                if (statuilMesagePlaneIds != null && statuilMesagePlaneIds.Any())
                {
                    HashSet<string> planeIdsToRemove = new();
                    foreach (string planeId in statuilMesagePlaneIds)
                    {
                        // A listed plane that this ACE output validated is kept in the model and
                        // left in the message. Every other listed plane is removed and reported to
                        // the caller.
                        if (!validACEPlaneIds.Contains(planeId))
                        {
                            threeJs.PlaneDataCollection.TryRemove(planeId, out _);
                            planeIdsToRemove.Add(planeId);
                            planeIdsRemovedFromThreeJs.Add(planeId);
                        }
                    }
                        
                    // Runs whenever plane ids were listed, even if none were removed.
                    ResetAceStatusAndStatusMessage(aceDataStructure, statusMessage, planeIdsToRemove);
                }              
            }
        }

        private HashSet<string> UpdateWithAceOutput(ThreeJs threeJs, Gcf gcf, string eventName, HashSet<string> planeIdsRemovedFromThreeJs)
        {
            // Only these exact event names switch on the open-project corner cleanup or the import
            // id prefixing.
            bool isOpenProject = eventName == "prediction.geometry.openproject";
            bool isImport = eventName == "prediction.geometry.geometrydata";

            HashSet<string> validACEPlaneIds = new();

            //these two variables are for capturing info to log
            HashSet<string> gcfPlanesWithNoTriangulation = new();
            HashSet<string> gcfPlanesWithInvalidTriangulation = new();

            foreach (var plane in gcf.Planes)
            {
                // A plane with no triangulation at all is removed from the model and remembered
                // for logging.
                if (plane.Triangulated_Corner_Ids.Count == 0)
                {
                    gcfPlanesWithNoTriangulation.Add(plane.Id);
                    threeJs.PlaneDataCollection.TryRemove(plane.Id, out _);
                    planeIdsRemovedFromThreeJs.Add(plane.Id);
                    continue;
                }

                // Planes whose corners are not all used by the triangles are rejected in the same
                // way.
                var isAllCornersPartOfTriangulation = IsAllCornersPartOfTriangulation(plane);
                if (!isAllCornersPartOfTriangulation)
                {
                    gcfPlanesWithInvalidTriangulation.Add(plane.Id);
                    threeJs.PlaneDataCollection.TryRemove(plane.Id, out _);
                    planeIdsRemovedFromThreeJs.Add(plane.Id);
                    continue;
                }

                validACEPlaneIds.Add(plane.Id);

                // A valid ACE plane that is missing from the model still counts as valid, but
                // nothing is updated for it.
                if (threeJs.PlaneDataCollection.TryGetValue(plane.Id, out var threeJsPlaneData))
                {
                    threeJsPlaneData.TriangulatedValues = GetTriangulatedData(plane,isImport,out var uniqueCornerIds );
                    // Must follow GetTriangulatedData, which fills uniqueCornerIds.
                    UpdateCornerIdsForOldProjects(isOpenProject, threeJsPlaneData, uniqueCornerIds);
                    threeJsPlaneData.ACENormalDirValue = plane.ACE_Norm_Dir;
                    threeJsPlaneData.NormalDirValue = plane.UI_Norm_dir;
                    threeJsPlaneData.Normals = plane.Normal.ToArray();
                    threeJsPlaneData.D = plane.D;
                    threeJsPlaneData.D_Map = plane.D_Map;                   
                }
            }

            LogErrorPlanesData(gcfPlanesWithNoTriangulation, gcfPlanesWithInvalidTriangulation);

            return validACEPlaneIds;
        }

        private bool IsAllCornersPartOfTriangulation(Plane gcfPlane)
        {
            // Sets drop duplicates, and a plane with no corners passes because the empty set is a
            // subset. Example: corners {1,2,3} with triangles 1,2,3,1,3,4 pass, while corners
            // {1,2,5} fail.
            HashSet<long> triangulatedIds = new(gcfPlane.Triangulated_Corner_Ids);
            HashSet<long> cornerIds = new(gcfPlane.Corner_Ids);

            return cornerIds.IsSubsetOf(triangulatedIds);
        }

        /// <summary>
        /// Logging planes data for planes found issues
        /// </summary>
        /// <param name="gcfPlanesWithNoTriangulation"></param>
        /// <param name="gcfPlanesWithInvalidTriangulation"></param>
        private void LogErrorPlanesData(
            HashSet<string> gcfPlanesWithNoTriangulation,
            HashSet<string> gcfPlanesWithInvalidTriangulation)
        {
            int countGcfPlanesWithNoTriangulation = gcfPlanesWithNoTriangulation.Count;
            if (countGcfPlanesWithNoTriangulation > 0)
            {
                PredictionLogger.Information("With CreateOrUpdatePlanes, {0} gcf planes are found with no triangulation. Plane id's are {1}: ", countGcfPlanesWithNoTriangulation, string.Join(",", gcfPlanesWithNoTriangulation));
            }

            int countGcfPlanesWithInvalidTriangulation = gcfPlanesWithInvalidTriangulation.Count;
            if (countGcfPlanesWithInvalidTriangulation > 0)
            {
                PredictionLogger.Information("With CreateOrUpdatePlanes, {0} gcf planes are found with invalid triangulation. Plane id's are {1}: ", countGcfPlanesWithInvalidTriangulation, string.Join(",", gcfPlanesWithInvalidTriangulation));
            }
        }

        /// <summary>
        /// List.Remove drops only the first matching segment for each id. Example: "Invalid
        /// plane(s) found;p3;p7" with p3 removed becomes "Invalid plane(s) found;p7".
        /// </summary>
        private void ResetAceStatusAndStatusMessage( ACEDataStructure aceDataStructure, string[] statusMessage, HashSet<string> planeIdToRemove)
        {
            List<string> statusMessageList = new(statusMessage);

            foreach (string planeId in planeIdToRemove)
            {
                statusMessageList.Remove(planeId);
            }

            // When only the message text remains, the error is cleared to IDLE with an empty
            // message.
            if (statusMessageList.Count == 1 && statusMessageList[0] == "Invalid plane(s) found")
            {
                aceDataStructure.StatusMessage = string.Empty;
                aceDataStructure.Status = AceStatus.IDLE;
            }
            else
            {
                aceDataStructure.StatusMessage = string.Join(';', statusMessageList);
            }
        }

        /// <summary>
        /// Builds the comma-separated, prefixed id string for all triangle corners in order.
        /// uniqueCornerIds receives the distinct prefixed ids.
        /// </summary>
        private string GetTriangulatedData(Plane plane, bool isImport, out HashSet<string> uniqueCornerIds)
        {
            uniqueCornerIds = new HashSet<string>();
            List<string> values = new();
            foreach (var data in plane.Triangulated_Corner_Ids)
            {
                // Imports always use "v". Otherwise ids below the temp threshold get "v" and the
                // rest get "tmp_". Example, not importing: 12 becomes v12 and 5000003 becomes
                // tmp_5000003.
                string Id = "tmp_";
                if (isImport)
                {
                    Id = "v";
                }
                else if (data < TEMP_PLANE_VERTEX_ID_COUNT_STARTS_AT)
                {
                    Id = "v";
                }

                Id = Id + Convert.ToString(data);
                values.Add(Id);
                uniqueCornerIds.Add(Id);
            }
            // No triangles gives an empty string.
            if (values.Count > 0)
            {
                return string.Join(",", values);
            }

            return string.Empty;
        }

        /// <summary>
        /// Keys already starting with tmp_ do not start with "v" either, so they are renumbered
        /// too. Only the object's Id changes here; the dictionary key is replaced later in
        /// UpdatePlanesVerticesCollection.
        /// </summary>
        private void UpdateTempVertices(ThreeJs threeJS, Dictionary<string, KeyValuePair<string, ThreeJsVertex>> mapTempVertices)
        {
            foreach (var vertex in threeJS.Vertices)
            {
                if (!vertex.Key.StartsWith("v"))
                {
                    var oldVertexId= vertex.Key;
                    vertex.Value.Id ="tmp_" + GetNextVertexID();
                    mapTempVertices.Add(oldVertexId, new KeyValuePair<string, ThreeJsVertex>(vertex.Value.Id, vertex.Value));
                }
            }
        }

        private void UpdateTempPlanes(ThreeJs threeJS, Dictionary<string, KeyValuePair<string, ThreeJsVertex>> mapTempVertices, Dictionary<string, KeyValuePair<string, ThreeJsPlaneData>> mapPlanes)
        {
            var tempCount = 0;
            foreach (var item in threeJS.PlaneDataCollection)
            {
                // Any plane not keyed "p...", including existing tmp_ ones, gets a new id, and its
                // old id is rewritten inside the special objects. Every plane, renamed or not, has
                // its corner and triangulation ids remapped to the new vertex ids.
                if (!item.Key.StartsWith("p"))
                {
                    var oldPlaneId = item.Key;
                    item.Value.Id = "tmp_" + GetNextPlaneID();
                    UpdateTempPlanesInSOStructure(threeJS, oldPlaneId , item.Value.Id);
                    UpdateVerticesInPlanes(mapTempVertices, item);
                    UpdateTriangulatedValuesInPlanes(mapTempVertices, item);
                    mapPlanes.Add(oldPlaneId, new KeyValuePair<string, ThreeJsPlaneData>(item.Value.Id, item.Value));
                    tempCount++;
                }
                else
                {
                    UpdateVerticesInPlanes(mapTempVertices, item);
                    UpdateTriangulatedValuesInPlanes(mapTempVertices, item);
                }
            }
        }

        private void UpdateTriangulatedValuesInPlanes(Dictionary<string, KeyValuePair<string, ThreeJsVertex>>? mapTempVertices, KeyValuePair<string, ThreeJsPlaneData> item)
        {
            // Does nothing when no vertex was renamed. Otherwise each id is swapped for its new
            // one when mapped, keeping order. Example: "v1,x9,v2" with x9 mapped to tmp_5000000
            // becomes "v1,tmp_5000000,v2".
            if (mapTempVertices.Count > 0)
            {
                var data = item.Value.TriangulatedValues.Split(",");
                var UpdatedValues = new List<string>();
                foreach (var triangulatedID in data)
                {
                    if (mapTempVertices.TryGetValue(triangulatedID, out var vertexValue))
                    {
                        UpdatedValues.Add(vertexValue.Key);
                    }
                    else
                    {
                        UpdatedValues.Add(triangulatedID);
                    }
                }

                if (UpdatedValues.Count > 0)
                {
                    item.Value.TriangulatedValues = string.Join(",", UpdatedValues);
                }
            }
        }

        /// <summary>
        /// Re-keys entries after all enumeration is done. Each entry is removed under its old key
        /// and the same object is stored under its new id, overwriting any entry already at that
        /// key.
        /// </summary>
        private static void UpdatePlanesVerticesCollection(ThreeJs threeJS, Dictionary<string, KeyValuePair<string, ThreeJsVertex>> mapTempVertices, Dictionary<string, KeyValuePair<string, ThreeJsPlaneData>> mapPlanes)
        {
            //Remove old vertices from ThreeJS memory and add new with updated Id key
            foreach (var item in mapTempVertices)
            {
                threeJS.Vertices.Remove(item.Key, out _);
                threeJS.Vertices[item.Value.Key] = item.Value.Value;
            }

            //Remove old planes from ThreeJS memory and add new with updated Id key
            foreach (var item in mapPlanes)
            {
                threeJS.PlaneDataCollection.Remove(item.Key, out _);
                threeJS.PlaneDataCollection[item.Value.Key] = item.Value.Value;
            }

        }

        /// <summary>
        /// Replaces each drawing's PlaneIDs with a new list. Mapped old ids are swapped for new
        /// ones, while unmapped ids and their order are kept.
        /// </summary>
        private void UpdatePlaneIdsInVenueDrawings(IEnumerable<VenueDrawingDTO> venueDrawings, Dictionary<string,KeyValuePair<string,ThreeJsPlaneData>> mapPlanes)
        {
            foreach (var item in venueDrawings)
            {
                var planeIds = new List<string>();
                foreach (var itemPlaneID in item.PlaneIDs)
                {
                    if (mapPlanes.TryGetValue(itemPlaneID, out var planeValue))
                    {
                        planeIds.Add(planeValue.Key);
                    }
                    else
                    {
                        planeIds.Add(itemPlaneID);
                    }
                }

                item.PlaneIDs = planeIds;
            }

        }

        /// <summary>
        /// All three special-object kinds are updated alike. In each edge's plane list and in the
        /// object's PlaneIds, only the first occurrence of the old id is replaced.
        /// </summary>
        private static void UpdateTempPlanesInSOStructure(ThreeJs threeJS, string oldId, string newId)
        {
            UpdateBalconyTempPlanes(threeJS.BalconySO, oldId, newId);
            UpdateNormalTempPlanes(threeJS.NormalSO, oldId, newId);
            UpdateRevolutionTempPlanes(threeJS.RevolutionSO, oldId, newId);
        }

        /// <summary>
        /// For old projects uniqueCornerIds contains all triangles corner ids and it leads into issues with texturing etc
        /// </summary>
        /// <param name="isOpenProject"></param>
        /// <param name="value"></param>
        /// <param name="uniqueCornerIds"></param>
        private void UpdateCornerIdsForOldProjects(bool isOpenProject, ThreeJsPlaneData value, HashSet<string> uniqueCornerIds)
        {
            // Acts only when opening a project and the distinct triangulated id count differs from
            // the corner count. It keeps the corners found in the triangulation, in their original
            // order. Example: corners v1,v2,v3,v4 with triangulated ids {v1,v2,v3} become
            // v1,v2,v3.
            if (isOpenProject && uniqueCornerIds.Count != value.Value.Count)
            {
                List<string> updatedCornerIds = new List<string>();
                foreach (var cornerId in value.Value)
                {
                    if (uniqueCornerIds.Contains(cornerId))
                    {
                        updatedCornerIds.Add(cornerId);
                    }
                }

                value.Value = updatedCornerIds;
            }
        }

        /// <summary>
        /// Post-increment returns the current value and then advances, so the first id issued is
        /// 5000000.
        /// </summary>
        private long GetNextPlaneID()
        {
            return _tempPlaneOrVertexIdCount++;
        }
        private long GetNextVertexID()
        {
            return _tempPlaneOrVertexIdCount++;
        }

        /// <summary>
        /// Update Vertices In Planes
        /// </summary>
        /// <param name="mapTempVertices"></param>
        /// <param name="item"></param>
        private void UpdateVerticesInPlanes(Dictionary<string, KeyValuePair<string, ThreeJsVertex>>? mapTempVertices, KeyValuePair<string, ThreeJsPlaneData> item)
        {
            if (mapTempVertices.Count > 0)
            {
                // Corner ids are replaced in place by index; unmapped ids stay as they are.
                for (int cornerIdInr = 0; cornerIdInr < item.Value.Value.Count; cornerIdInr++)
                {
                    var value = item.Value.Value[cornerIdInr];
                    if (mapTempVertices.TryGetValue(value, out var item1))
                    {
                        item.Value.Value[cornerIdInr] = item1.Key;
                    }
                }
            }
        }

        /// <summary>
        /// Update tempPlanes in Revolution SO
        /// </summary>
        /// <param name="revolutionSO"></param>
        /// <param name="oldId"></param>
        /// <param name="newId"></param>
        private static void UpdateRevolutionTempPlanes(System.Collections.Concurrent.ConcurrentDictionary<string, PredictionDTO.SpecialObject.RevolutionSpecialObjectDTO> revolutionSO,
            string oldId,
            string newId)
        {
            // Every revolution object is scanned, because any edge or object may reference the
            // renamed plane.
            foreach (var item in revolutionSO)
            {
                foreach (var data in item.Value.Edges)
                {
                    var index = data.Value.Planes.IndexOf(oldId);
                    if (index != -1)
                    {
                        data.Value.Planes[index] = newId;
                    }
                }

                var planesIndex = item.Value.PlaneIds.FindIndex(item => item.Equals(oldId));
                if (planesIndex != -1)
                {
                    item.Value.PlaneIds[planesIndex] = newId;
                }
            }
        }

        /// <summary>
        /// Update tempPlanes in Normal SO
        /// </summary>
        /// <param name="normalSO"></param>
        private static void UpdateNormalTempPlanes(System.Collections.Concurrent.ConcurrentDictionary<string, PredictionDTO.SpecialObject.NormalSpecialObjectDTO> normalSO, string oldId, string newId)
        {
            // Same replacement as for revolution objects, applied to normal special objects.
            foreach (var item in normalSO)
            {
                foreach (var data in item.Value.Edges)
                {
                    var index = data.Value.Planes.IndexOf(oldId);
                    if (index != -1)
                    {
                        data.Value.Planes[index] = newId;
                    }
                }

                var planesIndex = item.Value.PlaneIds.FindIndex(item => item.Equals(oldId));
                if (planesIndex != -1)
                {
                    item.Value.PlaneIds[planesIndex] = newId;
                }
            }
        }

        /// <summary>
        /// Update temp planes in Balcony SO
        /// </summary>
        /// <param name="balconySO"></param>
        private static void UpdateBalconyTempPlanes(System.Collections.Concurrent.ConcurrentDictionary<string, PredictionDTO.SpecialObject.BalconySpecialObjectDTO> balconySO, string oldId, string newId)
        {
            // Same replacement again, applied to balcony special objects.
            foreach (var item in balconySO)
            {
                foreach (var data in item.Value.Edges)
                {
                    var index = data.Value.Planes.IndexOf(oldId);
                    if (index != -1)
                    {
                        data.Value.Planes[index] = newId;
                    }
                }
                var planesIndex = item.Value.PlaneIds.FindIndex(item => item.Equals(oldId));
                if (planesIndex != -1)
                {
                    item.Value.PlaneIds[planesIndex] = newId;
                }
            }
        }

        /// <summary>
        /// On open-project or import events the id is a permanent "p" id computed as planeCount
        /// plus lastPlaneId, so 10 and 25 give p35. Any other event takes a tmp_ id from the shared
        /// counter.
        /// </summary>
        public string GetNextPlaneIdForTriangle(ThreeJs threeJs, string eventName, int planeCount, int lastPlaneId)
        {
            string id = string.Empty;
            if (eventName == "prediction.geometry.openproject" || eventName == "prediction.geometry.geometrydata")
            {
                id = "p" + (planeCount + lastPlaneId);
            }
            else
            {
                id = "tmp_" + GetNextPlaneID();
            }

            return id;
        }
    }
}
