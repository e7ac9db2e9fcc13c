/*
 * Converts ThreeJs scene geometry into GCF structures. ConvertToGcfFormat builds the planes and
 * vertices on parallel loops into concurrent bags, so the order of the output lists can differ
 * from run to run. It optionally adds tag groups and blocks, then serializes everything to JSON
 * with Newtonsoft. GetGCFPlanes builds the planes one at a time with extra triangulation and
 * distance data, and returns them grouped by plane type. Both methods resolve corner coordinates
 * by looking up each plane's vertex keys in the scene's Vertices dictionary.
 */
using Newtonsoft.Json;
using PredictionDTO.GCFThreeJS;
using System.Collections.Concurrent;
using System.Data;
using System.Reflection;
using Utilities;
using PlaneType = Utilities.PredictionConstants.PlaneType;

namespace PredictionAdapter
{
    public class GcfFormatter : IGcfFormatter
    {

        public string ConvertToGcfFormat(ThreeJs threeJs, bool isGroupInfoRequired = false, Dictionary<string, Block>? blocks = null)
        {
            var gcfData = new Gcf();
            var planesBag = new ConcurrentBag<Plane>();
            var verticesBag = new ConcurrentBag<Vertex>();

            // Each iteration builds its own Plane and only reads the shared scene. Results are
            // collected in a ConcurrentBag, whose enumeration order is unspecified.
            Parallel.ForEach(threeJs.PlaneDataCollection, item =>
            {
                var plane = new Plane();
                plane.Id = item.Key;
                plane.Normal = item.Value.Normals.ToList();

                // SO planes and converted planes always get UI_Norm_dir 0, whatever their stored
                // NormalDirValue.
                if (item.Value.IsSOPlane || item.Value.IsConvertedPlane)
                    plane.UI_Norm_dir = 0;
                else
                    plane.UI_Norm_dir = item.Value.NormalDirValue;

                plane.ACE_Norm_Dir = item.Value.ACENormalDirValue;
                plane.IsAudience = GetIsAudience(item);
                plane.IsMapped = item.Value.IsMapped;
                plane.IsVirtual = item.Value.Type == (int)PlaneType.Virtual ? 1 : 0;
                plane.Loops = item.Value.Loops;

                var corners_Ids = new List<long>();
                foreach (var plane_vertices_value in item.Value.Value)
                {
                    // Only keys starting with "v" or "tmp_" whose suffix parses as an integer go
                    // into Corner_Ids. A key can still add a corner through the lookup below, so
                    // Corners and Corner_Ids may differ in length.
                    if (plane_vertices_value.StartsWith("v") && int.TryParse(plane_vertices_value.AsSpan(PredictionConstants.New_VertexId_PlaneId_Span), out int id))
                    {
                        corners_Ids.Add(id);
                    }
                    else if (plane_vertices_value.StartsWith("tmp_") && int.TryParse(plane_vertices_value.AsSpan(PredictionConstants.TempIdSpan), out int tmpId))
                    {
                        corners_Ids.Add(tmpId);
                    }
                    // Coordinates are looked up by the raw key string, not by the parsed id, and
                    // keys missing from Vertices are silently skipped.
                    if (threeJs.Vertices.TryGetValue(plane_vertices_value, out var vertexValue))
                    {
                        plane.Corners.Add(vertexValue.Value);
                    }
                }

                plane.Corner_Ids = corners_Ids;
                planesBag.Add(plane);
            });

            Parallel.ForEach(threeJs.Vertices, item =>
            {
                var vertex = new Vertex();
                vertex.Id = item.Key;
                vertex.Xyz = item.Value.Value;
                verticesBag.Add(vertex);
            });

            gcfData.Planes = planesBag.ToList();
            gcfData.Vertices = verticesBag.ToList();

            if (isGroupInfoRequired)
            {
                foreach (var group in threeJs.Tags)
                {
                    // The tag keyed "t_0" never becomes a group.
                    if (group.Key != "t_0")
                    {
                        // PlaneIds is a deferred query over the plane collection that selects each
                        // plane's Id property, and it is only evaluated when the result is
                        // serialized.
                        var plane_tag_conditions = threeJs.PlaneDataCollection.Values.Where(x => x.TagId.Equals(group.Key)).Select(y => y.Id);
                        gcfData.Groups.Add(group.Key, new GcfGroup { GroupName = group.Value.Name, PlaneIds = plane_tag_conditions, ParentGroupId = group.Value.ParentTagID, GroupCategory = group.Value.TagCategory });
                    }
                }
                // Blocks is assigned only when group info is requested.
                gcfData.Blocks = blocks;
            }

            return JsonConvert.SerializeObject(gcfData);
        }

        private static int GetIsAudience(KeyValuePair<string, ThreeJsPlaneData> item)
        {
            // 1 is native audience
            // 2 is SA audience
            if (item.Value.Type != (int)PlaneType.Audience)
            {
                return 0;
            }
            else
            {
                // The match is case-sensitive, so any listening height other than exactly "Seated"
                // counts as 2. A null ListeningHeightType on an audience plane throws.
                return item.Value.ListeningHeightType.Equals("Seated")
                        ? 1
                        : 2;
            }
        }

        /// <summary>
        /// Unlike ConvertToGcfFormat, this runs sequentially, sets IsArchitectural, D and D_Map,
        /// and applies no SO or converted-plane override to UI_Norm_dir.
        /// </summary>
        public Dictionary<PlaneType, IEnumerable<Plane>> GetGCFPlanes(ThreeJsForAcosuticGcfSnapshot threeJs)
        {
            var planeBasedOnType = new Dictionary<PlaneType, IEnumerable<Plane>>();
            List<Plane> allPlanes = new List<Plane>();
            try
            {
                foreach (var item in threeJs.PlaneDataCollection)
                {
                    var plane = new Plane();
                    plane.Id = item.Key;
                    plane.Normal = item.Value.Normals.ToList();
                    plane.UI_Norm_dir = item.Value.NormalDirValue;
                    plane.ACE_Norm_Dir = item.Value.ACENormalDirValue;
                    plane.IsAudience = item.Value.Type == (int)PlaneType.Audience ? (item.Value.ListeningHeightType.Equals("Seated") ? 1 : 2) : 0;
                    plane.IsArchitectural = item.Value.Type == (int)PlaneType.Architectural ? 1 : 0;
                    plane.IsMapped = item.Value.IsMapped;
                    plane.IsVirtual = item.Value.Type == (int)PlaneType.Virtual ? 1 : 0;
                    // Empty tokens are dropped by the Length check. For example, "a,b," splits
                    // into three tokens, and the empty third one is skipped.
                    var PlaneTriangualated_values = item.Value.TriangulatedValues.Split(',');
                    var PlaneTriangularvalue_Ids = new List<long>();
                    foreach (var PlaneTriangularvalue in PlaneTriangualated_values)
                    {
                        if (PlaneTriangularvalue.Length > 0 && int.TryParse(PlaneTriangularvalue.AsSpan(PredictionConstants.New_VertexId_PlaneId_Span), out int id))
                        {
                            PlaneTriangularvalue_Ids.Add(id);
                        }
                    }
                    plane.Triangulated_Corner_Ids = PlaneTriangularvalue_Ids;
                    var corners_Ids = new List<long>();
                    foreach (var plane_vertices_value in item.Value.Value)
                    {
                        // Vertex keys are parsed here without a prefix check, so any key whose
                        // suffix after the span parses as an integer is kept.
                        if (int.TryParse(plane_vertices_value.AsSpan(PredictionConstants.New_VertexId_PlaneId_Span), out int id))
                        {
                            corners_Ids.Add(id);
                        }
                        if (threeJs.Vertices.TryGetValue(plane_vertices_value, out var vertexValue))
                        {
                            plane.Corners.Add(vertexValue.Value);
                        }
                    }
                    plane.Corner_Ids = corners_Ids;
                    plane.D = item.Value.D;
                    plane.D_Map = item.Value.D_Map;
                    allPlanes.Add(plane);
                }
                // The three entries are lazy Where queries over allPlanes. Architectural planes
                // must also be mapped to be included.
                planeBasedOnType.Add(PlaneType.Audience, allPlanes.Where((x) => x.IsAudience != 0));
                planeBasedOnType.Add(PlaneType.Architectural, allPlanes.Where((x) => x.IsArchitectural != 0 && x.IsMapped != 0));
                planeBasedOnType.Add(PlaneType.Virtual, allPlanes.Where((x) => x.IsVirtual != 0));
            }
            catch(Exception ex)
            {
                // The error is logged and not rethrown. Because the entries are added only after
                // the loop, a failure while building planes returns an empty dictionary.
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
            return planeBasedOnType;
        }
    }
}
