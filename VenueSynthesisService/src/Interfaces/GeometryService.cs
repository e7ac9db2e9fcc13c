/*
 * Persists edits to venue geometry (tags, vertices, planes, special-object plane references and
 * venue drawings) through the venue data access layer, and exposes many one-line pass-throughs to
 * that layer. The main path is UpdatePlanes. It saves tags, then saves vertices, giving new 'v'
 * ids to temporary vertices and to existing vertices found in a shared-vertex set from the store.
 * It then rewrites each plane's vertex references with the resulting old-to-new id map, saves
 * planes with new 'p' ids for temporary ones, and finally saves venue drawings. Vertices must be
 * handled before planes because the plane step reads the id map that the vertex step fills, and
 * both steps rekey the incoming collections so the caller's ThreeJs ends up keyed by stored ids.
 * SplitNonCoPlanerPlanesIntoTriangles separately builds an in-memory ThreeJs that breaks each
 * listed plane into one plane per triangle.
 */
using Infrastructure;
using PredictionDTO;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Groups;
using PredictionDTO.SpecialObject;
using PredictionDTO.Venue;
using PredictionMechanicalConfiguration;
using System.Collections.Concurrent;
using System.Reflection;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Venue;

namespace VenueSynthesisService.Interfaces
{
    public class GeometryService : IGeometryService
    {
        /// <summary>
        /// Number of ids per triangle in a TriangulatedValues list;
        /// SplitNonCoPlanerPlanesIntoTriangles cuts that list into groups of this size, so ids 0-2
        /// form the first triangle, 3-5 the second, and so on.
        /// </summary>
        private const int TRIANGLE_CORNER_COUNT = 3;

        /// <summary>
        /// Backing store for every read and write in this class; most public members simply forward
        /// to it.
        /// </summary>
        private readonly IVSVenueDataAccess _venueDataAccess;
        /// <summary>
        /// Used only by HidePlanes, to remove probes from the planes being hidden or shown.
        /// </summary>
        private readonly IProbesService _probesService;
        /// <summary>
        /// Used only to generate ids for the extra triangle planes in
        /// SplitNonCoPlanerPlanesIntoTriangles.
        /// </summary>
        private readonly IVenueUtilityService _venueUtilityService;

        public GeometryService(IVSVenueDataAccess venueDataAccess, IProbesService probesService, IVenueUtilityService venueUtilityService)
        {
            _venueDataAccess = venueDataAccess;
            _probesService = probesService;
            _venueUtilityService = venueUtilityService;
        }

        /// <summary>
        /// Runs UpdatePlanes with isSoc forced to false, and logs instead of rethrowing on failure,
        /// so the caller cannot tell from this method whether the save completed; this method does
        /// no rollback of its own.
        /// </summary>
        public void UpdatePlanesTransaction(
            ThreeJs planes,
            string eventName = "prediction.geometry.updateplanes",
            bool isTransformWholeVenue = false)
        {
            try
            {
                UpdatePlanes(planes, eventName, false, isTransformWholeVenue);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// Steps run in a fixed order: tags, vertices, planes, venue drawings. Plane saving depends
        /// on the vertex step having filled MapVertexIDs, and drawings are saved last so that plane
        /// ids added to them by CreateNewPlane are included. With isSoc true, the shared-vertex
        /// lookup is skipped, so existing vertices are updated in place.
        /// </summary>
        public void UpdatePlanes(
            ThreeJs planes,
            string eventName = "prediction.geometry.updateplanes",
            bool isSoc = false,
            bool isTransformWholeVenue = false)
        {
            // Old vertex id to new vertex id, filled by UpdateVerticesNew and read by
            // UpdatePlanesNew; it stays empty when no vertex was renamed, as on a whole-venue
            // transform.
            Dictionary<string, string> MapVertexIDs = [];

            // Paste events leave tags unsaved; every other event writes each tag in planes.Tags
            // first.
            if (!eventName.Contains("prediction.geometry.paste"))
                UpdateTags(planes.Tags);

            UpdateVerticesNew(planes, MapVertexIDs, isSoc, isTransformWholeVenue);
            UpdatePlanesNew(planes, planes.Tags, MapVertexIDs);

            SaveVenueDrawing(planes.VenueDrawings.Values);
        }

        /// <summary>
        /// For each incoming plane, swaps renamed vertex ids into its corner list and
        /// triangulation, trims corners unused by the triangulation, fills the listening height of
        /// type 1 planes, then adds or updates it. Renamed planes are collected in mapPlanes and
        /// applied to special objects and to the collection's keys only after the loop, not while
        /// the collection is being enumerated.
        /// </summary>
        private void UpdatePlanesNew(ThreeJs threeJs, Dictionary<string, Tag> tags, Dictionary<string, string> MapVertexIDs)
        {
            // Old plane key to (stored id, plane data) for each plane whose id differs from its
            // key after saving, such as each temporary plane given a 'p' id.
            Dictionary<string, KeyValuePair<string, ThreeJsPlaneData>> mapPlanes = [];

            // Read once and advanced by CreateNewPlane through ref, so several new planes in one
            // call get consecutive ids; e.g. a last index of 7 gives p8, p9, p10.
            var lastPlaneIndex = _venueDataAccess.GetLastPlaneIndex();

            foreach (var planeData in threeJs.PlaneDataCollection)
            {
                bool wasVertexIdChanged = false;

                // Corner ids are replaced in place in the plane's Value list; e.g. with map
                // {tmp_3: v42}, Value [v1, tmp_3, v5] becomes [v1, v42, v5].
                if (MapVertexIDs.Count > 0)
                {
                    for (int i = 0; i < planeData.Value.Value.Count; i++)
                    {
                        if (MapVertexIDs.TryGetValue(planeData.Value.Value[i], out string? vertexId))
                        {
                            planeData.Value.Value[i] = vertexId;
                            wasVertexIdChanged = true;
                        }
                    }
                }

                List<string> currentTriangulatedValues = [.. planeData.Value.TriangulatedValues.Split(",")];

                // The remap writes the new string back to the plane and replaces
                // currentTriangulatedValues through ref, so UpdateVertexIds below compares against
                // the new ids.
                if (wasVertexIdChanged)   // merge vertex scenario – update triangulated data
                {
                    UpdateTriangulatedDataNew(MapVertexIDs, planeData.Value, ref currentTriangulatedValues);
                }

                // Must follow the remap above, because corners are matched to the triangulation by
                // id and an old id would not match a new one.
                UpdateVertexIds(planeData.Value, currentTriangulatedValues);

                if (planeData.Value.Type == 1)
                {
                    UpdateListeningHeight(planeData.Value);
                }

                string currentPlaneId = planeData.Key;

                // Keys starting with tmp_ mark planes not yet stored; those are added under a new
                // id, and all others are updated under their current id.
                if (planeData.Key.StartsWith("tmp_"))
                {
                    CreateNewPlane(threeJs, tags, ref lastPlaneIndex, planeData);
                }
                else
                    _venueDataAccess.UpdatePlane(planeData.Value);

                // Compares the original key with the id after saving; a difference records the
                // rename for the special-object and rekey steps below.
                if (currentPlaneId != planeData.Value.Id)
                    mapPlanes.Add(currentPlaneId, new KeyValuePair<string, ThreeJsPlaneData>(planeData.Value.Id, planeData.Value));
            }

            // Special objects are scanned only when at least one plane was renamed.
            if (mapPlanes.Count > 0)
            {
                UpdateSO(threeJs, mapPlanes);

                foreach (var planeData in mapPlanes)
                {
                    // Moves each renamed plane from its old key to its stored id, so the caller's
                    // ThreeJs is keyed by saved ids.
                    threeJs.PlaneDataCollection.Remove(planeData.Key, out _);
                    threeJs.PlaneDataCollection[planeData.Value.Key] = planeData.Value.Value;
                }
            }
        }

        /// <summary>
        /// Applies plane renames to the balcony, normal and revolution special objects, replacing
        /// ids both in each object's PlaneIds and in the Planes list of each of its edges.
        /// </summary>
        private void UpdateSO(ThreeJs threeJs, Dictionary<string, KeyValuePair<string, ThreeJsPlaneData>> mapPlanes)
        {
            Dictionary<string, SOCEdges>? socEdges = null;

            foreach (var balconySO in threeJs.BalconySO)
            {
                socEdges = balconySO.Value.Edges;
                balconySO.Value.PlaneIds = UpdateSOWithNewPlaneIds(ref socEdges, balconySO.Value.PlaneIds, mapPlanes);
                balconySO.Value.Edges = socEdges;
            }

            foreach (var normalSO in threeJs.NormalSO)
            {
                socEdges = normalSO.Value.Edges;
                normalSO.Value.PlaneIds = UpdateSOWithNewPlaneIds(ref socEdges, normalSO.Value.PlaneIds, mapPlanes);
                normalSO.Value.Edges = socEdges;
            }

            foreach (var revolutionSO in threeJs.RevolutionSO)
            {
                socEdges = revolutionSO.Value.Edges;
                revolutionSO.Value.PlaneIds = UpdateSOWithNewPlaneIds(ref socEdges, revolutionSO.Value.PlaneIds, mapPlanes);
                revolutionSO.Value.Edges = socEdges;
            }
        }

        /// <summary>
        /// Returns a new PlaneIds list with renamed ids replaced and the others kept in order; e.g.
        /// [p3, tmp_1] with tmp_1 mapped to p9 gives [p3, p9]. Edge plane lists are edited in
        /// place; socEdges is passed by ref, but this method does not reassign it.
        /// </summary>
        private List<string> UpdateSOWithNewPlaneIds(
            ref Dictionary<string, SOCEdges>? socEdges,
            List<string> planeIds,
            Dictionary<string, KeyValuePair<string, ThreeJsPlaneData>> mapPlanes)
        {
            List<string> planes = [];

            foreach (var planeId in planeIds)
            {
                if (mapPlanes.ContainsKey(planeId))
                    planes.Add(mapPlanes[planeId].Key);
                else
                    planes.Add(planeId);
            }

            // Both loops iterate snapshot copies so the live Planes list can be edited; a plane id
            // listed twice is visited twice, and IndexOf then finds the copy not yet replaced.
            foreach (var socEdge in socEdges.ToList())
            {
                foreach (var Plane in socEdge.Value.Planes.ToList())
                {
                    if (mapPlanes.ContainsKey(Plane))
                    {
                        var index = socEdge.Value.Planes.IndexOf(Plane);
                        if (index != -1)
                        {
                            socEdge.Value.Planes[index] = mapPlanes[Plane].Key;
                        }
                    }
                }
            }

            return planes;
        }

        /// <summary>
        /// Gives the plane the next 'p' id (lastPlaneIndex 12 becomes 13, so the plane becomes p13)
        /// and sets an empty TagId to t_1. For a plane tied to a venue drawing, it also swaps the
        /// plane's key in that drawing's PlaneIDs and sets Type to 4 before storing it. The type
        /// change comes after the caller's listening-height step has run.
        /// </summary>
        private void CreateNewPlane(ThreeJs threeJs, Dictionary<string, Tag> tags, ref int lastPlaneIndex, KeyValuePair<string, ThreeJsPlaneData> planeData)
        {
            planeData.Value.Id = "p" + (++lastPlaneIndex).ToString();

            if (string.IsNullOrEmpty(planeData.Value.TagId))
                planeData.Value.TagId = "t_1";

            if (!string.IsNullOrEmpty(planeData.Value.VenueDrawingId))
            {
                AddPlaneIDToVenueDrawing(threeJs.VenueDrawings, planeData.Value.VenueDrawingId, planeData);
                planeData.Value.Type = 4;
            }

            _venueDataAccess.AddPlane(planeData.Value);
        }

        /// <summary>
        /// Looks the drawing up in the request's drawing map first and falls back to the store. A
        /// drawing loaded from the store is put into the map, so SaveVenueDrawing at the end of
        /// UpdatePlanes writes the changed PlaneIDs back.
        /// </summary>
        private void AddPlaneIDToVenueDrawing(
            ConcurrentDictionary<string, VenueDrawingDTO> venueDrawings,
            string venueDrawingId,
            KeyValuePair<string, ThreeJsPlaneData> planeData)
        {
            VenueDrawingDTO? venueDrawing = null;

            if (venueDrawings.ContainsKey(venueDrawingId))
                venueDrawing = venueDrawings[venueDrawingId];

            if (venueDrawing == null)
            {
                venueDrawing = _venueDataAccess.GetVenueDrawingPlane(venueDrawingId);
                venueDrawings[venueDrawingId] = venueDrawing;
            }

            // Drops the temporary key and adds the stored id, so the drawing references the saved
            // plane.
            venueDrawing.PlaneIDs.Remove(planeData.Key);
            venueDrawing.PlaneIDs.Add(planeData.Value.Id);
        }

        /// <summary>
        /// An empty ListeningHeightType is filled from the stored value for this plane id. If that
        /// is also empty, it falls back to Seated for type 1 planes, the only type this class
        /// passes in, or to an empty string otherwise; a non-empty value is left alone.
        /// </summary>
        private void UpdateListeningHeight(ThreeJsPlaneData plane)
        {
            if (string.IsNullOrEmpty(plane.ListeningHeightType))
            {
                plane.ListeningHeightType = _venueDataAccess.GetListeningHeightType(plane.Id);

                if (string.IsNullOrEmpty(plane.ListeningHeightType))
                    plane.ListeningHeightType = plane.Type == 1 ? "Seated" : string.Empty;
            }
        }

        /// <summary>
        /// Trims the corner list to ids that occur in the triangulation, keeping their order,
        /// whenever the count of distinct triangulation ids differs from the corner count; e.g.
        /// corners [v1, v2, v3, v4] with triangulation v1,v2,v3 become [v1, v2, v3]. When the
        /// counts match, Value is left as is.
        /// </summary>
        private void UpdateVertexIds(ThreeJsPlaneData planeData, List<string> updatedTriangulatedValues)
        {
            var triangulatedValues = updatedTriangulatedValues.Distinct().ToHashSet();
            if (triangulatedValues.Count() != planeData.Value.Count)
            {
                var vertices = new List<string>();
                foreach (var vertex in planeData.Value)
                {
                    if (triangulatedValues.Contains(vertex))
                    {
                        vertices.Add(vertex);
                    }
                }

                planeData.Value = vertices;
            }
        }

        /// <summary>
        /// Builds the remapped triangulation, keeping ids absent from the map, stores it in
        /// planeData.TriangulatedValues and hands the new list back through ref; e.g. v1,tmp_3,v5
        /// with tmp_3 mapped to v42 becomes v1,v42,v5.
        /// </summary>
        private static void UpdateTriangulatedDataNew(Dictionary<string, string> MapVertexIDs, ThreeJsPlaneData planeData, ref List<string> currentTriangulatedValues)
        {
            List<string> updatedTriangulatedValues = [];

            foreach (string vertexId in currentTriangulatedValues)
            {
                if (MapVertexIDs.TryGetValue(vertexId, out string? value))
                {
                    updatedTriangulatedValues.Add(value);
                }
                else
                {
                    updatedTriangulatedValues.Add(vertexId);
                }
            }

            planeData.TriangulatedValues = string.Join(",", updatedTriangulatedValues);

            currentTriangulatedValues = updatedTriangulatedValues;
        }

        /// <summary>
        /// For a whole-venue transform, every vertex is updated under its existing id and no
        /// renames are recorded. Otherwise, temporary vertices are created with new ids. Existing
        /// vertices are updated, except those in the shared-vertex set, which are saved as new
        /// vertices with new ids instead of overwriting the stored record.
        /// </summary>
        private void UpdateVerticesNew(ThreeJs planes, Dictionary<string, string> MapVertexIDs, bool isSoc, bool isTransformWholeVenue)
        {
            if (!isTransformWholeVenue)
            {
                Dictionary<string, KeyValuePair<string, ThreeJsVertex>> mapVertices = [];
                // Read once and advanced by each CreateVertex call, so new vertices get
                // consecutive ids; e.g. 41 gives v42, then v43.
                int lastVertexId = _venueDataAccess.GetLastVertexIndex();

                HashSet<string> uniqueVerticesFromOtherPlanes = [];

                // Starts true when isSoc is set, so the shared-vertex query is never made and the
                // set stays empty. Otherwise the query runs once, on the first non-temporary
                // vertex, and is skipped if all vertices are temporary.
                bool isToBeChecked = isSoc;

                foreach (var vertex in planes.Vertices)
                {
                    string currentVertexId = vertex.Key;

                    if (vertex.Key.StartsWith("tmp_"))
                    {
                        CreateVertex(vertex.Value, ref lastVertexId);
                    }
                    else
                    {
                        if (!isToBeChecked)
                        {
                            isToBeChecked = true;

                            var currentPlaneIds = planes.PlaneDataCollection.Keys.ToHashSet();
                            uniqueVerticesFromOtherPlanes = _venueDataAccess.GetUniqueVerticesFromOtherPlanes(currentPlaneIds);
                        }

                        ProcessExistingVertexNew(vertex.Value, currentVertexId, ref lastVertexId, uniqueVerticesFromOtherPlanes);
                    }

                    // Records any id change both in MapVertexIDs for the plane step and in
                    // mapVertices for rekeying below; the keys come from a dictionary, so Add sees
                    // no duplicates.
                    if (currentVertexId != vertex.Value.Id)
                    {
                        MapVertexIDs.Add(currentVertexId, vertex.Value.Id);
                        mapVertices.Add(currentVertexId, new KeyValuePair<string, ThreeJsVertex>(vertex.Value.Id, vertex.Value));
                    }
                }

                // Rekeying happens after the loop rather than while planes.Vertices is being
                // enumerated.
                foreach (var vertex in mapVertices)
                {
                    planes.Vertices.Remove(vertex.Key, out _);
                    planes.Vertices[vertex.Value.Key] = vertex.Value.Value;
                }
            }
            else
            {
                foreach (var vertex in planes.Vertices)
                {
                    _venueDataAccess.UpdateVertex(vertex.Value);
                }
            }
        }

        private void ProcessExistingVertexNew(ThreeJsVertex vertex,
            string currentVertexId,
            ref int lastVertexId,
            HashSet<string> uniqueVerticesFromOtherPlanes)
        {
            if (uniqueVerticesFromOtherPlanes.Contains(currentVertexId))
            {
                CreateVertex(vertex, ref lastVertexId);
            }
            else
            {
                _venueDataAccess.UpdateVertex(vertex);
            }
        }

        /// <summary>
        /// Both callers use the default isShared of true, so the vertex always gets the next 'v' id
        /// before being added; with false it would be added under its current id.
        /// </summary>
        private void CreateVertex(ThreeJsVertex vertex, ref int lastVertexId, bool isShared = true)
        {
            if (isShared)
                vertex.Id = "v" + (++lastVertexId).ToString();

            _venueDataAccess.AddVertex(vertex);
        }

        private void UpdateTags(Dictionary<string, Tag> tags)
        {
            foreach (var tag in tags)
            {
                _venueDataAccess.AddOrUpdateTag(tag.Value);
            }
        }

        public void ReversePlanesTransaction(List<string> planeIds)
        {
            try
            {
                _venueDataAccess.ReversePlanes(planeIds);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// Returns null when DeletePlanes throws, since the exception is logged and swallowed.
        /// </summary>
        public ThreeJs? DeletePlanesTransaction(List<string> planeIds)
        {
            ThreeJs? planes = null;

            try
            {
                planes = DeletePlanes(planeIds);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }

            return planes;
        }

        /// <summary>
        /// After the store deletes the planes, the same ids are passed to the global error tray
        /// with an empty message.
        /// </summary>
        public ThreeJs? DeletePlanes(List<string> planeIds)
        {
            ThreeJs planes = _venueDataAccess.DeletePlanes(planeIds);
            GlobalErrorTray.UpdatePlanesErrorTray(string.Empty, planeIds);
            return planes;
        }

        public void HidePlanesTransaction(IEnumerable<string> planeIds, bool value)
        {
            try
            {
                HidePlanes(planeIds, value);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in HidePlanesTransaction");
            }
        }

        /// <summary>
        /// The probe removal runs for either value of the flag, so showing planes also clears their
        /// probes.
        /// </summary>
        public void HidePlanes(IEnumerable<string> planeIds, bool value)
        {
            _venueDataAccess.HidePlanes(planeIds, value);
            _probesService.RemoveAllProbesOnPlane(planeIds);
        }

        public string GetPlaneType(int type)
        {
            return _venueDataAccess.GetPlaneType(type);
        }

        public List<string> GetVertices(string planeId)
        {
            return _venueDataAccess.GetVertices(planeId);
        }

        public ThreeJsVertex GetVertexDetails(string vertexId)
        {
            return _venueDataAccess.GetVertexDetails(vertexId);
        }

        public ThreeJsPlaneData GetPlaneDetails(string planeId)
        {
            return _venueDataAccess.GetPlaneDetails(planeId);
        }

        public ThreeJs GetThreeJsDataFromDB(IEnumerable<string> planeIds, bool ordering = false)
        {
            return _venueDataAccess.GetThreeJsData(planeIds, ordering);
        }

        public ThreeJs GetThreeJsForTransform(TransformGeometryDto transformGeometryDto, Transform transform)
        {
            return _venueDataAccess.GetThreeJsForTransform(transformGeometryDto, transform);
        }

        public void UpdateBasicProperties(string assetId, string propertyId, string propertyValue)
        {
            _venueDataAccess.UpdateBasicProperties(assetId, propertyId, propertyValue);
        }

        public void UpdateBulkPlanePropertyTransaction(List<string> assetIds, string propertyId, string propertyValue)
        {
            try
            {
                _venueDataAccess.UpdateBulkPlaneProperty(assetIds, propertyId, propertyValue);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in UpdateBulkPlanePropertyTransaction");
            }
        }
        public bool AreAllPlanesFromSameGroup(List<string> planeIdsAndGroupIds, string groupId)
        {
            return _venueDataAccess.AreAllPlanesFromSameGroup(planeIdsAndGroupIds, groupId);
        }

        /// <summary>
        /// listeningHeight and planesData are passed straight through by ref and out, so the store
        /// alone sets them.
        /// </summary>
        public string GetPlaneTypeInfo(List<string> planeIds, ref string listeningHeight, out List<ThreeJsPlaneData> planesData)
        {
            return _venueDataAccess.GetPlaneTypeInfo(planeIds, ref listeningHeight, out planesData);
        }

        public string GetPlaneTypeInfoForSoc(List<string> planeIds, ref string listeningHeight, out List<ThreeJsPlaneData> planesData)
        {
            return _venueDataAccess.GetPlaneTypeInfoForSoc(planeIds, ref listeningHeight, out planesData);
        }

        /// <summary>
        /// Only the request's VertexId is deleted. The ids the store reports as deleted are
        /// appended to threeJs.DeletedVertices, and nothing is appended if the call throws.
        /// </summary>
        public void DeleteCornerTransaction(ThreeJs threeJs, PredictionDTO.RequestsDTO.DeleteCornerRequestModel deleteCornerRequestModel)
        {
            try
            {
                threeJs.DeletedVertices.AddRange(_venueDataAccess.DeleteVertices([deleteCornerRequestModel.VertexId]));
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
            }
        }

        public void UpdatePlaneType(List<string> planesOfEdge, int planeType)
        {
            _venueDataAccess.UpdatePlaneType(planesOfEdge, planeType);
        }

        public VenueDrawingDTO GetVenueDrawingDetails(string venueDrawingId)
        {
            return _venueDataAccess.GetVenueDrawingDetails(venueDrawingId);
        }

        /// <summary>
        /// Unlike most Transaction methods here, this has no try/catch, so store exceptions reach
        /// the caller.
        /// </summary>
        public void SaveVenueDrawingTransaction(VenueDrawingDTO venueDrawingDTO)
        {
            _venueDataAccess.AddUpdateVenueDrawing(venueDrawingDTO);
        }

        public void HandleDegeneratePlanes(List<string> planeIds, ThreeJs threeJs)
        {
            _venueDataAccess.HandleDegeneratePlanes(planeIds, threeJs);
        }
        public List<string> GetDegeneratedPlaneIds()
        {
            return _venueDataAccess.GetDegeneratedPlaneIds();
        }
        public void ClearDegeratedPlaneIds()
        {
            _venueDataAccess.ClearDegeratedPlaneIds();
        }
        public void AddDegeneratedPlaneIds(IEnumerable<string> planeIds)
        {
            _venueDataAccess.AddDegeneratedPlaneIds(planeIds);
        }

        public void HandleDegenerateResponse(List<string> planeIds, ref string statusMessageToFe, string eventName, ThreeJs threeJs)
        {
            _venueDataAccess.HandleDegenerateResponse(planeIds, ref statusMessageToFe, eventName, threeJs);
        }

        /// <summary>
        /// Resets degenerate planes in the store, then passes the ids it returns to the global
        /// error tray with an empty message.
        /// </summary>
        public void ResetDegeneratePlanes(ThreeJs threeJs)
        {
            List<string> resetedPlaneIds = _venueDataAccess.ResetDegeneratePlanes(threeJs);
            GlobalErrorTray.UpdatePlanesErrorTray(string.Empty, resetedPlaneIds);
        }

        public bool HasImage(List<ThreeJsPlaneData> planes)
        {
            return _venueDataAccess.HasImage(planes);
        }
        /// <summary>
        /// Updates the DegenarateIds as well as the Errortray based on the input.
        /// </summary>
        public void UpdateDegenaratedPlaneIdsAndErrorTray(List<string> planeIds, string errorMessage)
        {
            _venueDataAccess.UpdateDegenaratedPlaneIds(planeIds);
            GlobalErrorTray.UpdatePlanesErrorTray(errorMessage, planeIds);
        }

        /// <summary>
        /// Returns the store's HasImage result, the same check used by HasImage and
        /// IsImageAvailable.
        /// </summary>
        public bool AllowEditPlaneTypeForMultiSelection(List<ThreeJsPlaneData> planes)
        {
            return _venueDataAccess.HasImage(planes);
        }

        public bool IsIntermediateState(List<ThreeJsPlaneData> planes)
        {
            return _venueDataAccess.IsIntermediateState(planes);
        }

        public bool IsIntermediateStateForIsSolid(List<ThreeJsPlaneData> planes)
        {
            return _venueDataAccess.IsIntermediateStateForIsSolid(planes);
        }

        public bool IsDegenerateSelected(List<ThreeJsPlaneData> planes)
        {
            return _venueDataAccess.IsDegenerateSelected(planes);
        }

        /// <summary>
        /// Writes each plane as given: no vertex remapping, no new ids for temporary keys and no
        /// try/catch, unlike the ThreeJs overload.
        /// </summary>
        public void UpdatePlanesTransaction(IEnumerable<ThreeJsPlaneData> planeData)
        {
            foreach (var plane in planeData)
            {
                _venueDataAccess.UpdatePlane(plane);
            }
        }

        public bool IsImageAvailable(List<ThreeJsPlaneData> planesData)
        {
            return _venueDataAccess.HasImage(planesData);
        }

        public Dictionary<string, string> GetAvailableTags()
        {
            return _venueDataAccess.GetAvailableTags();
        }

        public void GetChildTagIdsRecursively(string tagId, ref List<string> allChildTagIds)
        {
            _venueDataAccess.GetChildTagIdsRecursively(tagId, ref allChildTagIds);
        }

        public Dictionary<string, Tag> GetTags()
        {
            return _venueDataAccess.GetTags();
        }

        public List<string> GetPlanesInTags(List<string> tagIds)
        {
            return _venueDataAccess.GetPlanesInTags(tagIds);
        }

        public List<string> GetSpecialGeometryIdsByTagIds(List<string> tagIds)
        {
            return _venueDataAccess.GetSpecialGeometryIdsByTagIds(tagIds);
        }

        public int GetLastPlaneIndex()
        {
            return _venueDataAccess.GetLastPlaneIndex();
        }

        public int GetLastVertexIndex()
        {
            return _venueDataAccess.GetLastVertexIndex();
        }

        /// <summary>
        /// Writes every drawing in the map, including drawings loaded into it by
        /// AddPlaneIDToVenueDrawing during the plane step.
        /// </summary>
        private void SaveVenueDrawing(IEnumerable<VenueDrawingDTO> venueDrawings)
        {
            foreach (var venueDrawing in venueDrawings)
            {
                _venueDataAccess.AddUpdateVenueDrawing(venueDrawing);
            }
        }

        public void AddObjectId(string id)
        {
            _venueDataAccess.AddObjectId(id);
        }

        /// <summary>
        /// Breaks each listed plane into one plane per triangle of its TriangulatedValues. The
        /// result is a new ThreeJs holding cloned triangle planes and clones of only the vertices
        /// they use, plus a map from each original plane id to its triangle plane ids in order. On
        /// an exception, the error is logged and whatever was built so far is still returned.
        /// </summary>
        public NonCoPlanerData SplitNonCoPlanerPlanesIntoTriangles(List<string> degeratedPlaneIds, ThreeJs threeJs, string eventName, bool hasOnlyLoops)
        {
            var planesAndTriangles = new ThreeJs();
            var innerEdgeplaneAdjecentArray = new Dictionary<string, List<string>>();

            try
            {
                // Shared by all planes in the call: it starts at 0 and rises by one for each
                // triangle after a plane's first, so the extra triangles across all planes get
                // indexes 1, 2, 3 and so on.
                var lastPlaneIndex = 0;
                var lastPlaneId = GetLastPlaneId(threeJs, eventName);

                foreach (var degeratedPlaneId in degeratedPlaneIds)
                {
                    var currentPlaneData = threeJs.PlaneDataCollection[degeratedPlaneId];

                    List<string> triangulatedValues = [.. currentPlaneData.TriangulatedValues.Split(",")];

                    // Groups ids by index / 3; e.g. v1,v2,v3,v3,v4,v1 gives [v1,v2,v3] and
                    // [v3,v4,v1]. If the count is not a multiple of three, the last group is
                    // shorter.
                    var chunks = triangulatedValues
                    .Select((item, index) => new { item, index })
                    .GroupBy(x => x.index / TRIANGLE_CORNER_COUNT)
                    .Select(g => g.Select(x => x.item).ToList())
                    .ToList();

                    List<string> returnList = [];

                    var first = chunks.FirstOrDefault();

                    foreach (var chunk in chunks)
                    {
                        foreach (var item in chunk)
                        {
                            // Each vertex is cloned into the result once, even when several
                            // triangles or planes share it.
                            if (!planesAndTriangles.Vertices.ContainsKey(item))
                            {
                                var vertex = (ThreeJsVertex)threeJs.Vertices[item].Clone();
                                planesAndTriangles.Vertices.TryAdd(item, vertex);
                            }
                        }

                        // A chunk whose ids equal the first chunk's keeps the original plane id;
                        // every other chunk gets a generated id.
                        var isFirst = first.SequenceEqual(chunk);
                        if (!isFirst)
                        {
                            lastPlaneIndex++;
                        }

                        // Clones keep the source plane's other properties; only the id, the corner
                        // list and the triangulation change, and the triangulation is cleared
                        // because the plane is now a single triangle.
                        var triangulatedPlaneData = (ThreeJsPlaneData)currentPlaneData.Clone();
                        triangulatedPlaneData.Id = isFirst ? degeratedPlaneId : _venueUtilityService.GetNextPlaneIdForTriangle(threeJs, eventName, lastPlaneIndex, lastPlaneId);
                        triangulatedPlaneData.Value = chunk;
                        triangulatedPlaneData.TriangulatedValues = string.Empty;

                        planesAndTriangles.PlaneDataCollection[triangulatedPlaneData.Id] = triangulatedPlaneData;
                        returnList.Add(triangulatedPlaneData.Id);
                    }

                    // A plane id listed twice in degeratedPlaneIds makes Add throw, which the
                    // catch below logs.
                    innerEdgeplaneAdjecentArray.Add(degeratedPlaneId, returnList);
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in SplitNonCoPlanerPlanesIntoTriangles");
            }

            var nonCoPlanerData = new NonCoPlanerData()
            {
                ThreeJs = planesAndTriangles,
                DegeneratedPlaneIdsAndTriangles = innerEdgeplaneAdjecentArray,
                HasOnlyLoops = hasOnlyLoops
            };

            return nonCoPlanerData;
        }

        /// <summary>
        /// Computes a starting id from the keys of threeJs through the store, but only for the
        /// open-project and geometry-data events; for any other event it is 0. The value goes to
        /// GetNextPlaneIdForTriangle along with the running triangle index.
        /// </summary>
        private int GetLastPlaneId(ThreeJs threeJs, string eventName)
        {
            var lastPlaneId = 0;
            if (eventName == "prediction.geometry.openproject" || eventName == "prediction.geometry.geometrydata")
            {
                var planeIds = threeJs.PlaneDataCollection.Keys.ToArray();

                lastPlaneId = _venueDataAccess.GetLastIdWithNoSeparator(planeIds, 1);
            }

            return lastPlaneId;
        }

        public int GetPlanesCountInMemory()
        {
            return _venueDataAccess.GetPlanesCountInMemory();
        }

        /// <summary>
        /// Logs and swallows any failure of the store's conversion call.
        /// </summary>
        public void ConvertSocPlanesToNormalPlanes(List<string> planesAndImageIds)
        {
            try
            {
                _venueDataAccess.ConvertToNormalPlanes(planesAndImageIds);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }
    }
}
