/*
 * Builds a pasted copy of a ThreeJs venue scene in which each plane, vertex, special object and
 * venue drawing gets a new temporary id derived from its source key. GetNewSpecialObject fills
 * fresh collections in a fixed order: planes, vertices, the balcony, normal and revolution special
 * objects, and last the drawings, which relink the pasted planes built first. References between
 * objects are rewritten by prefixing the source ids, so pasted planes point to pasted vertices and
 * pasted special objects point to pasted planes. The names of pasted special objects get a " Copy"
 * suffix unless the cut flag is set, and they wait in an instance dictionary until GetgroupName
 * hands each one out once. The cut flag and the per-kind copy counters carry over between calls on
 * the same instance until Clear resets them.
 */
using PredictionDTO.GCFThreeJS;
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;
using VenueSynthesisDataAccess.Interfaces.Venue;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// The instance holds state between calls: the cut flag, the copy counters and the pending
    /// names. Because of this, one paste on an instance affects the naming of the next.
    /// </summary>
    public class CommonSOAndPlanesService : ICommonSOAndPlanesService
    {
        /// <summary>
        /// Incremented once per paste that is not a cut, and reset by Clear.
        /// </summary>
        int planeCopyCounter = 0;
        /// <summary>
        /// Each of these counters is the number written after " Copy" for its kind. It goes up once
        /// per non-cut paste, even when the scene holds none of that kind. The first paste gives "
        /// Copy", the second " Copy 1", the third " Copy 2".
        /// </summary>
        int balconyGroupCopyCounter = 0;
        int normalGroupCopyCounter = 0;
        int revolutionGroupCopyCounter = 0;
        private readonly IVSVenueDataAccess _venueData;
        /// <summary>
        /// When true, pasted names get no suffix and no counter moves. It stays set from
        /// SetIsCutOperationFlag until Clear.
        /// </summary>
        private bool IsCut { get; set; }
        /// <summary>
        /// Maps a temporary special object id, such as "tempb_" plus the source key, to its pasted
        /// display name. Entries leave only through GetgroupName, and Clear does not empty this
        /// dictionary.
        /// </summary>
        readonly Dictionary<string, string> soIdAndGroupName = new Dictionary<string, string>();
        public CommonSOAndPlanesService(IVSVenueDataAccess venueData)
        {
            _venueData = venueData;
        }
        /// <summary>
        /// After this, the next paste starts its numbering again at a plain " Copy". Names already
        /// stored in soIdAndGroupName are kept.
        /// </summary>
        public void Clear()
        {
            IsCut = false;
            this.planeCopyCounter = 0;
            balconyGroupCopyCounter = 0;
            normalGroupCopyCounter = 0;
            revolutionGroupCopyCounter = 0;
        }

        /// <summary>
        /// Later pastes keep the source names unchanged and leave every counter as it is, until
        /// Clear is called.
        /// </summary>
        public void SetIsCutOperationFlag()
        {
            IsCut = true;
        }
        /// <summary>
        /// Also returns, through the out parameter, a map from each source special object key to
        /// its temporary id. Planes, vertices and drawings are not in that map.
        /// </summary>
        public ThreeJs CreatePastedPlanesAndSO(ThreeJs threeJs, out ConcurrentDictionary<string, string> oldRealvsNewTempObjectIds)
        {
            ThreeJs planesandSO = GetNewSpecialObject(threeJs, out oldRealvsNewTempObjectIds);
            return planesandSO;
        }
        private ThreeJs GetNewSpecialObject(ThreeJs venueData, out ConcurrentDictionary<string, string> oldRealvsNewTempObjectIds)
        {
            // Read once per paste. The plane step and the drawing step each receive this value by
            // copy and count up from it separately.
            var lastVenueDrawingIndex =_venueData.GetLastVenueDrawingIndex();
            ThreeJs newSpecialObject = new ThreeJs();
            // All three special object kinds share this map, keyed by source key. If two kinds use
            // the same key, the later step wins: revolution after normal, normal after balcony.
            oldRealvsNewTempObjectIds = new ConcurrentDictionary<string, string>();
            var newBalconySO = new ConcurrentDictionary<string, PredictionDTO.SpecialObject.BalconySpecialObjectDTO>();
            var newNormalSO = new ConcurrentDictionary<string, PredictionDTO.SpecialObject.NormalSpecialObjectDTO>();
            var newRevolutionSO = new ConcurrentDictionary<string, PredictionDTO.SpecialObject.RevolutionSpecialObjectDTO>();
            var newPlaneDataCollection = new ConcurrentDictionary<string, ThreeJsPlaneData>();
            var newVertices = new ConcurrentDictionary<string, ThreeJsVertex>();
            var newVenueDrawing = new ConcurrentDictionary<string, PredictionDTO.Venue.VenueDrawingDTO>();
            GetNewPlaneDataCollection(venueData, newPlaneDataCollection, lastVenueDrawingIndex);
            GetNewVertices(venueData, newVertices);
            GetNewBalconySO(venueData, newBalconySO, oldRealvsNewTempObjectIds);
            GetNewNormalSO(venueData, newNormalSO, oldRealvsNewTempObjectIds);
            GetNewRevolutionSO(venueData, newRevolutionSO, oldRealvsNewTempObjectIds);
            // This must run after GetNewPlaneDataCollection, because each drawing collects the
            // pasted planes built there. Both methods start counting from the same
            // lastVenueDrawingIndex. Each drawing is relinked to the pasted copies of the planes
            // that referenced it in the source, and those planes take the drawing's new id.
            GetNewDrawing(venueData, newVenueDrawing, lastVenueDrawingIndex, newPlaneDataCollection.Values);

            newSpecialObject.PlaneDataCollection = newPlaneDataCollection;
            newSpecialObject.Vertices = newVertices;
            newSpecialObject.BalconySO = newBalconySO;
            newSpecialObject.NormalSO = newNormalSO;
            newSpecialObject.RevolutionSO = newRevolutionSO;
            newSpecialObject.VenueDrawings = newVenueDrawing;
            // Blocks are taken from the source as they are and are not rebuilt with temporary ids.
            newSpecialObject.Blocks = venueData.Blocks;
            return newSpecialObject;
        }

        /// <summary>
        /// Clones each source drawing under a new "vd_" id. Example: with lastVenueDrawingIndex 5,
        /// the first drawing becomes "vd_6". If source plane p1 held that drawing's old id,
        /// "tmpp_p1" gets VenueDrawingId "vd_6", and the new drawing's PlaneIDs is ["tmpp_p1"].
        /// </summary>
        private void GetNewDrawing(ThreeJs venueData, ConcurrentDictionary<string, PredictionDTO.Venue.VenueDrawingDTO> newVenueDrawing, int lastVenueDrawingIndex, IEnumerable<ThreeJsPlaneData> newPlaneData)
        {
            foreach (var venueDrawing in venueData.VenueDrawings)
            {
                string key = "vd_";
                PredictionDTO.Venue.VenueDrawingDTO newVenueDrawings;
                // The id is built with the same pre-increment as the plane loop.
                var newId = key + (++lastVenueDrawingIndex).ToString();
                var oldDrawingId = venueDrawing.Value.VenueDrawingId;
                newVenueDrawings =(PredictionDTO.Venue.VenueDrawingDTO)venueDrawing.Value.Clone();
                newVenueDrawings.VenueDrawingId = newId;
                // This relinks the drawing to the temporary plane ids built earlier, using the
                // source planes that referenced this drawing. If none did, the list is empty.
                var linkedPlaneIds = venueData.PlaneDataCollection.Where(p => p.Value.VenueDrawingId == oldDrawingId).Select(p => "tmpp_" + p.Key).ToList();
                // This overwrites any id that GetNewPlaneDataCollection gave a type 4 plane. That
                // numbering followed plane order, while this one follows drawing order, so the
                // link set here is the one that holds.
                var linkedPlanes = newPlaneData.Where(x => linkedPlaneIds.Contains(x.Id)).ToList();
                foreach (var linkedPlane in linkedPlanes) linkedPlane.VenueDrawingId = newId;
                newVenueDrawings.PlaneIDs = linkedPlanes.Select(y => y.Id).ToList();
                newVenueDrawing[newId] = newVenueDrawings;
            }
        }

        /// <summary>
        /// Copies each revolution special object field by field under "tempr_" plus its source key.
        /// Its plane ids and edge plane lists are pointed at the "tmpp_" pasted planes, and its
        /// pasted name is recorded.
        /// </summary>
        private void GetNewRevolutionSO(ThreeJs venueData, ConcurrentDictionary<string, PredictionDTO.SpecialObject.RevolutionSpecialObjectDTO> newRevolutionSO, ConcurrentDictionary<string, string> oldRealvsNewTempObjectIds)
        {
            foreach (var revolutionSO in venueData.RevolutionSO)
            {
                PredictionDTO.SpecialObject.RevolutionSpecialObjectDTO newRevolutionSpecialObj = new PredictionDTO.SpecialObject.RevolutionSpecialObjectDTO();
                var newId = "tempr_" + revolutionSO.Key;
                oldRealvsNewTempObjectIds[revolutionSO.Key] = newId;
                newRevolutionSpecialObj.Id = newId;
                newRevolutionSpecialObj.Discretization = revolutionSO.Value.Discretization;
                newRevolutionSpecialObj.Angle = revolutionSO.Value.Angle;
                newRevolutionSpecialObj.InitAngle = revolutionSO.Value.InitAngle;
                newRevolutionSpecialObj.InitX = revolutionSO.Value.InitX;
                newRevolutionSpecialObj.InitY = revolutionSO.Value.InitY;
                newRevolutionSpecialObj.InitZ = revolutionSO.Value.InitZ;
                newRevolutionSpecialObj.IsRevolution = revolutionSO.Value.IsRevolution;
                newRevolutionSpecialObj.PerpendicularLength = revolutionSO.Value.PerpendicularLength;
                newRevolutionSpecialObj.IsHidden = revolutionSO.Value.IsHidden;
                newRevolutionSpecialObj.IsCollapsed = revolutionSO.Value.IsCollapsed;
                // SpecialObject2DData and SoPointsOrder are assigned directly. Edges, by contrast,
                // are cloned before their plane ids are rewritten.
                newRevolutionSpecialObj.SpecialObject2DData = revolutionSO.Value.SpecialObject2DData;
                newRevolutionSpecialObj.RangeFinderX = revolutionSO.Value.RangeFinderX;
                newRevolutionSpecialObj.RangeFinderZ = revolutionSO.Value.RangeFinderZ;
                newRevolutionSpecialObj.SoPointsOrder = revolutionSO.Value.SoPointsOrder;
                // Plane ids are rewritten by prefix only, with no check that the plane exists in
                // the pasted set.
                foreach (var planeId in revolutionSO.Value.PlaneIds)
                {
                    var tPlaneId = "tmpp_" + planeId;
                    newRevolutionSpecialObj.PlaneIds.Add(tPlaneId);
                }
                foreach (var edge in revolutionSO.Value.Edges)
                {
                    var newEdge = (PredictionDTO.SpecialObject.SOCEdges)edge.Value.Clone();
                    // The loop walks a snapshot because entries of newEdge.Planes are replaced
                    // inside it. IndexOf finds the first entry still equal to the old id, so each
                    // duplicate is rewritten once: ["a","a"] becomes ["tmpp_a","tmpp_a"].
                    foreach (var plane in newEdge.Planes.ToList())
                    {
                        var newPlaneId = "tmpp_" + plane;
                        var index = newEdge.Planes.IndexOf(plane);
                        if (index != -1)
                        {
                            newEdge.Planes[index] = newPlaneId;
                        }
                    }
                    newRevolutionSpecialObj.Edges.Add(edge.Key, newEdge);
                }
                newRevolutionSO[newId] = newRevolutionSpecialObj;
                // The suffix is computed per object, but the counter only moves after the loop. So
                // every revolution object in one paste shares the same suffix: source name "R" on
                // the second non-cut paste becomes "R Copy 1".
                StoreSoName(newId, revolutionSO.Value.Name + GetPastedRevolutionGroupNameSuffix());
            }
            // This runs even when RevolutionSO was empty, so a paste with no revolution objects
            // still advances the numbering.
            UpdateRevolutionGroupNameCounter();
        }

        /// <summary>
        /// Returns "" during a cut, " Copy" while the counter is 0, and " Copy n" once the counter
        /// is n.
        /// </summary>
        private string GetPastedRevolutionGroupNameSuffix()
        {
            var nameSuffix = string.Empty;
            if (!IsCut)
            {
                nameSuffix = " Copy";
                if (revolutionGroupCopyCounter > 0)
                {
                    nameSuffix += " ";
                    nameSuffix += (revolutionGroupCopyCounter).ToString();
                }
            }
            return nameSuffix;
        }
        private void UpdateRevolutionGroupNameCounter()
        {
            if (!IsCut)
            {
                revolutionGroupCopyCounter++;
            }
        }

        /// <summary>
        /// Follows the same pattern as GetNewRevolutionSO, with the "tempn_" prefix, Width in place
        /// of the revolution-only fields, and the normal counter.
        /// </summary>
        private void GetNewNormalSO(ThreeJs venueData, ConcurrentDictionary<string, PredictionDTO.SpecialObject.NormalSpecialObjectDTO> newNormalSO, ConcurrentDictionary<string, string> oldRealvsNewTempObjectIds)
        {
            foreach (var normalSO in venueData.NormalSO)
            {
                PredictionDTO.SpecialObject.NormalSpecialObjectDTO newNormalSpecialObj = new PredictionDTO.SpecialObject.NormalSpecialObjectDTO();

                var newId = "tempn_" + normalSO.Key;
                oldRealvsNewTempObjectIds[normalSO.Key] = newId;
                newNormalSpecialObj.Id = newId;
                newNormalSpecialObj.Discretization = normalSO.Value.Discretization;
                newNormalSpecialObj.Width = normalSO.Value.Width;
                newNormalSpecialObj.InitAngle = normalSO.Value.InitAngle;
                newNormalSpecialObj.InitX = normalSO.Value.InitX;
                newNormalSpecialObj.InitY = normalSO.Value.InitY;
                newNormalSpecialObj.InitZ = normalSO.Value.InitZ;
                newNormalSpecialObj.IsHidden = normalSO.Value.IsHidden;
                newNormalSpecialObj.IsCollapsed = normalSO.Value.IsCollapsed;
                newNormalSpecialObj.SpecialObject2DData = normalSO.Value.SpecialObject2DData;
                newNormalSpecialObj.RangeFinderX = normalSO.Value.RangeFinderX;
                newNormalSpecialObj.RangeFinderZ = normalSO.Value.RangeFinderZ;
                newNormalSpecialObj.SoPointsOrder = normalSO.Value.SoPointsOrder;
                foreach (var planeId in normalSO.Value.PlaneIds)
                {
                    var tPlaneId = "tmpp_" + planeId;
                    newNormalSpecialObj.PlaneIds.Add(tPlaneId);
                }
                foreach (var edge in normalSO.Value.Edges)
                {
                    var newEdge = (PredictionDTO.SpecialObject.SOCEdges)edge.Value.Clone();
                    // Edge plane ids are rewritten with the same snapshot and IndexOf step as for
                    // revolution edges, so duplicates are each prefixed once.
                    foreach (var plane in newEdge.Planes.ToList())
                    {
                        var newPlaneId = "tmpp_" + plane;
                        var index = newEdge.Planes.IndexOf(plane);
                        if (index != -1)
                        {
                            newEdge.Planes[index] = newPlaneId;
                        }
                    }
                    newNormalSpecialObj.Edges.Add(edge.Key, newEdge);
                }
                newNormalSO[newId] = newNormalSpecialObj;
                // Every normal object in one paste gets the same suffix, taken from the counter as
                // it was before this paste.
                StoreSoName(newId, normalSO.Value.Name + GetPastedNormalGroupNameSuffix());
            }
            // Advances the counter even if NormalSO was empty.
            UpdateNormalGroupNameCounter();
        }

        /// <summary>
        /// Returns "" during a cut, " Copy" while the counter is 0, and " Copy n" once it is n.
        /// </summary>
        private string GetPastedNormalGroupNameSuffix()
        {
            var nameSuffix = string.Empty;
            if (!IsCut)
            {
                nameSuffix = " Copy";
                if (normalGroupCopyCounter > 0)
                {
                    nameSuffix += " ";
                    nameSuffix += (normalGroupCopyCounter).ToString();
                }
            }
            return nameSuffix;
        }
        private void UpdateNormalGroupNameCounter()
        {
            if (!IsCut)
            {
                normalGroupCopyCounter++;
            }
        }
        /// <summary>
        /// Follows the same pattern as the other special object kinds, with the "tempb_" prefix,
        /// FrontWidth and RearWidth, and the balcony counter.
        /// </summary>
        private void GetNewBalconySO(ThreeJs venueData, ConcurrentDictionary<string, PredictionDTO.SpecialObject.BalconySpecialObjectDTO> newBalconySO, ConcurrentDictionary<string, string> oldRealvsNewTempObjectIds)
        {
            foreach (var balconySO in venueData.BalconySO)
            {
                PredictionDTO.SpecialObject.BalconySpecialObjectDTO newBalconySpecialObj = new PredictionDTO.SpecialObject.BalconySpecialObjectDTO();

                var newId = "tempb_" + balconySO.Key;
                oldRealvsNewTempObjectIds[balconySO.Key] = newId;
                newBalconySpecialObj.Id = newId;
                newBalconySpecialObj.Discretization = balconySO.Value.Discretization;
                newBalconySpecialObj.FrontWidth = balconySO.Value.FrontWidth;
                newBalconySpecialObj.RearWidth = balconySO.Value.RearWidth;
                newBalconySpecialObj.InitAngle = balconySO.Value.InitAngle;
                newBalconySpecialObj.InitX = balconySO.Value.InitX;
                newBalconySpecialObj.InitY = balconySO.Value.InitY;
                newBalconySpecialObj.InitZ = balconySO.Value.InitZ;
                newBalconySpecialObj.IsHidden = balconySO.Value.IsHidden;
                newBalconySpecialObj.IsCollapsed = balconySO.Value.IsCollapsed;
                newBalconySpecialObj.SpecialObject2DData = balconySO.Value.SpecialObject2DData;
                newBalconySpecialObj.RangeFinderX = balconySO.Value.RangeFinderX;
                newBalconySpecialObj.RangeFinderZ = balconySO.Value.RangeFinderZ;
                newBalconySpecialObj.SoPointsOrder = balconySO.Value.SoPointsOrder;
                foreach (var planeId in balconySO.Value.PlaneIds)
                {
                    var tPlaneId = "tmpp_" + planeId;
                    newBalconySpecialObj.PlaneIds.Add(tPlaneId);
                }
                foreach (var edge in balconySO.Value.Edges)
                {
                    var newEdge = (PredictionDTO.SpecialObject.SOCEdges)edge.Value.Clone();
                    // Snapshot iteration lets entries be replaced in place. IndexOf picks the
                    // first entry still holding the old id.
                    foreach (var plane in newEdge.Planes.ToList())
                    {
                        var newPlaneId = "tmpp_" + plane;
                        var index = newEdge.Planes.IndexOf(plane);
                        if (index != -1)
                        {
                            newEdge.Planes[index] = newPlaneId;
                        }
                    }
                    newBalconySpecialObj.Edges.Add(edge.Key, newEdge);
                }
                newBalconySO[newId] = newBalconySpecialObj;
                // Every balcony in one paste gets the same suffix, because the counter moves only
                // after the loop.
                StoreSoName(newId, balconySO.Value.Name + GetPastedBalconyGroupNameSuffix());
            }
            UpdateBalconyGroupNameCounter();
        }


        /// <summary>
        /// Returns "" during a cut, " Copy" while the counter is 0, and " Copy n" once it is n.
        /// </summary>
        private string GetPastedBalconyGroupNameSuffix()
        {
            var nameSuffix = string.Empty;
            if (!IsCut)
            {
                nameSuffix = " Copy";
                if (balconyGroupCopyCounter > 0)
                {
                    nameSuffix += " ";
                    nameSuffix += (balconyGroupCopyCounter).ToString();
                }
            }
            return nameSuffix;
        }
        private void UpdateBalconyGroupNameCounter()
        {
            if (!IsCut)
            {
                balconyGroupCopyCounter++;
            }
        }

        /// <summary>
        /// Adds the name, or replaces the one already stored for that temporary id. The id depends
        /// only on the source key, so pasting the same source again before GetgroupName consumes
        /// the name leaves only the latest one.
        /// </summary>
        private void StoreSoName(string tempSocId,string newName)
        {
            if(!soIdAndGroupName.ContainsKey(tempSocId))
            {
                soIdAndGroupName.Add(tempSocId,newName);
                return;
            }
            soIdAndGroupName[tempSocId] = newName;
        }

        /// <summary>
        /// Clones each vertex under "tmpv_" plus its source key. This is the same id
        /// GetNewPlaneDataCollection writes into plane vertex lists and triangulation, so pasted
        /// planes resolve to pasted vertices.
        /// </summary>
        private static void GetNewVertices(ThreeJs venueData, ConcurrentDictionary<string, ThreeJsVertex> newVertices)
        {
            foreach (var vertex in venueData.Vertices)
            {
                ThreeJsVertex newVertex = new ThreeJsVertex();
                //old Vertices
                var oldId = vertex.Key;
                var tempVertexId = "tmpv_" + vertex.Key;
                if (venueData.Vertices.ContainsKey(oldId))
                {
                    newVertex = (ThreeJsVertex)venueData.Vertices[oldId].Clone();
                    newVertex.Id = tempVertexId;
                }
                newVertices[tempVertexId] = newVertex;
            }
        }

        /// <summary>
        /// Rebuilds each plane field by field under "tmpp_" plus its source key, rewriting its
        /// vertex list and triangulation to "tmpv_" ids.
        /// </summary>
        private void GetNewPlaneDataCollection(ThreeJs venueData, ConcurrentDictionary<string, ThreeJsPlaneData> newPlaneDataCollection, int lastVenueDrawingIndex)
        {
            foreach (var planeData in venueData.PlaneDataCollection)
            {
                ThreeJsPlaneData newPlaneData = new ThreeJsPlaneData();
                //old Planes
                var oldId = planeData.Key;
                var tempPlaneId = "tmpp_" + planeData.Key;
                if (venueData.PlaneDataCollection.ContainsKey(oldId))
                {
                    newPlaneData.Id = tempPlaneId;
                    newPlaneData.ACENormalDirValue = planeData.Value.ACENormalDirValue;
                    newPlaneData.TagId = planeData.Value.TagId;
                    newPlaneData.HAngle = planeData.Value.HAngle;
                    newPlaneData.IsHidden = planeData.Value.IsHidden;
                    newPlaneData.IsMapped = planeData.Value.IsMapped;
                    newPlaneData.IsSOPlane = planeData.Value.IsSOPlane;
                    newPlaneData.ListeningHeightType = planeData.Value.ListeningHeightType;
                    newPlaneData.IsConvertedPlane = planeData.Value.IsConvertedPlane;
                    newPlaneData.NormalDirValue = planeData.Value.NormalDirValue;
                    // Normals is assigned directly, not cloned.
                    newPlaneData.Normals = planeData.Value.Normals;
                    newPlaneData.RAngle = planeData.Value.RAngle;
                    newPlaneData.RequestId = planeData.Value.RequestId;
                    newPlaneData.Type = planeData.Value.Type;
                    newPlaneData.VAngle = planeData.Value.VAngle;
                    newPlaneData.VenueShape = planeData.Value.VenueShape;
                    newPlaneData.ObjectId = planeData.Value.ObjectId;
                    newPlaneData.IsSolid = planeData.Value.IsSolid;
                    // Only type 4 planes get a drawing id here, numbered in plane order from
                    // lastVenueDrawingIndex. GetNewDrawing later overwrites it on each plane that
                    // referenced a source drawing.
                    if (newPlaneData.Type == 4)
                    {
                        newPlaneData.VenueDrawingId = "vd_" + (++lastVenueDrawingIndex).ToString();
                    }
                    foreach (var vertexId in venueData.PlaneDataCollection[oldId].Value)
                    {
                        var newTempVertexId = "tmpv_" + vertexId;
                        newPlaneData.Value.Add(newTempVertexId);
                    }

                    // TriangulatedValues is a comma-separated list of vertex ids. FindIndex hits
                    // the first entry still equal to the old id, so each repeat is rewritten once:
                    // "1,2,1" becomes "tmpv_1,tmpv_2,tmpv_1". An empty string splits into one
                    // empty entry and comes out as "tmpv_".
                    var triangulatedValues = venueData.PlaneDataCollection[oldId].TriangulatedValues.Split(",").ToList();
                    foreach (var item in triangulatedValues.ToList())
                    {
                        var newTempVertexId = "tmpv_" + item;
                        var index = triangulatedValues.FindIndex(ind => ind.Equals(item));
                        if (index > -1) triangulatedValues[index] = newTempVertexId;
                    }
                    newPlaneData.TriangulatedValues = string.Join(",",triangulatedValues);
                    newPlaneDataCollection[tempPlaneId] = newPlaneData;
                }
            }
            // Called once per paste, after all planes are built.
            UpdatePlaneNameCounter();
        }

        private void UpdatePlaneNameCounter()
        {
            if (!IsCut)
            {
                this.planeCopyCounter++;
            }
        }

        /// <summary>
        /// For clipboard operations, oldKey is looked up as a temporary id; if found, the stored
        /// name is returned and removed, so it is handed out only once. Otherwise, or when nothing
        /// is stored, the name is soPrefix, a space and the second '_'-separated part of soId. For
        /// example, soId "tempb_12" with prefix "P" gives "P 12".
        /// </summary>
        public string GetgroupName(string soId, string oldKey, string soPrefix, bool isAClipBoardOperartion)
        {
            if (isAClipBoardOperartion)
            {
                if(soIdAndGroupName.TryGetValue(oldKey, out string name))
                {
                    this.soIdAndGroupName.Remove(oldKey);
                    return name;
                }
            }
            // A soId without '_' makes index 1 out of range and throws IndexOutOfRangeException.
            // With more than one '_', only the part between the first two is used.
            return soPrefix + " " + soId.Split('_')[1];
        }
    }

}
