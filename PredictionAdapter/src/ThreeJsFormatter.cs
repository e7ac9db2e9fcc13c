/*
 * Builds a ThreeJsOld from a parsed Gcf in four passes (vertices, groups, planes, blocks), each
 * later pass looking up the ids the earlier ones assigned. ThreeJsFormatterArgs gives the first
 * number of each id series, and gcfThreeJsPlaneIds maps every GCF plane id to its new one. The
 * Gcf's own Block objects are renumbered in place and reused.
 */
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Groups;
using PredictionDTO.Venue;
using Utilities;
using PlaneType = Utilities.PredictionConstants.PlaneType;

namespace PredictionAdapter
{
    /// <summary>
    /// Where the ids of an import start, so that they follow those already in the model.
    /// </summary>
    public class ThreeJsFormatterArgs
    {
        public int VertexID { get; set; }
        public int PlainID { get; set; }
        /// <summary>
        /// Must look like "t_5": GetThreeJS takes the part after the first underscore as an integer
        /// and subtracts one; any other form throws.
        /// </summary>
        public string GroupID { get; set; }
        public string FileName { get; set; }
        public int BlockId { get; set; }
    }

    public interface IThreeJsFormatter
    {
        ThreeJsOld GetThreeJS(Gcf gcf, ThreeJsFormatterArgs args, out Dictionary<string, string> gcfThreeJsPlaneIds, out ThreeJs threeJsWithDuplicateVertices);
    }

    /// <summary>
    /// Turns an imported GCF into the group-based ThreeJs model with new ids: vertices "v", planes
    /// "p", blocks "b_" and groups "g_", numbered so that the tag update turns them into the next
    /// free tags. Imported groups sit in a folder named after the file under the root group "g_0".
    /// Planes that repeat a corner get it once here; their original form goes to
    /// threeJsWithDuplicateVertices.
    /// </summary>
    public class ThreeJsFormatter : IThreeJsFormatter
    {
        public ThreeJsOld GetThreeJS(Gcf gcf, ThreeJsFormatterArgs args, out Dictionary<string, string> gcfThreeJsPlaneIds, out ThreeJs threeJsWithDuplicateVertices)
        {
            var threeJs = new ThreeJsOld();
            threeJsWithDuplicateVertices = new ThreeJs();
            gcfThreeJsPlaneIds = new Dictionary<string, string>();

            // Keys are the digits of the GCF vertex id, such as 12 for "V12", because plane
            // corners refer to vertices by number; ids with the same digits share a key, and the
            // later vertex wins. With VertexID 100, three vertices become v100, v101 and v102.
            var vertexIds = new Dictionary<long, string>();
            int vertexIndex = args.VertexID;
            foreach (var vertex in gcf.Vertices)
            {
                var id = "v" + vertexIndex++;
                vertexIds[GetNumber(vertex.Id)] = id;
                threeJs.Vertices[id] = new ThreeJsVertex { Id = id, Value = vertex.Xyz };
            }

            // "t_n" is the next free tag; group "g_(n-1)" becomes it in the tag update.
            int groupIndex = Convert.ToInt32(args.GroupID.Split('_')[1]) - 1;
            // With GroupID "t_5", the folder becomes g_4 and the GCF groups become g_5, g_6 and so
            // on; the root is g_0 in every import.
            var root = new Group { Id = "g_0", Name = "Root" };
            var folder = new Group { Id = "g_" + groupIndex++, Name = args.FileName, ParentGroupID = root.Id };
            root.TreeViewItems.AddLast(new TreeViewItem(folder.Id, TagCategory.FOLDER));
            threeJs.Groups[root.Id] = root;
            threeJs.Groups[folder.Id] = folder;
            // All ids are assigned before any group is built, so a group can name a parent listed
            // after it.
            var groupIds = new Dictionary<string, string>();
            foreach (var key in gcf.Groups.Keys)
            {
                groupIds[key] = "g_" + groupIndex++;
            }
            var planeGroups = new Dictionary<string, string>();
            foreach (var item in gcf.Groups)
            {
                var group = new Group { Id = groupIds[item.Key], Name = item.Value.GroupName };
                // A missing or unknown parent id puts the group directly in the file's folder.
                group.ParentGroupID = item.Value.ParentGroupId != null && groupIds.TryGetValue(item.Value.ParentGroupId, out var parentId) ? parentId : folder.Id;
                threeJs.Groups[group.Id] = group;
                // PlaneIds may be null; a plane listed under two groups ends up in the last one.
                foreach (var planeId in item.Value.PlaneIds ?? Enumerable.Empty<string>())
                {
                    planeGroups[planeId] = group.Id;
                }
            }
            // Tree entries are added only once every group exists; the root and the folder are
            // skipped because the folder's entry was added above.
            foreach (var group in threeJs.Groups.Values.Where(x => x.Id != root.Id && x.Id != folder.Id))
            {
                threeJs.Groups[group.ParentGroupID].TreeViewItems.AddLast(new TreeViewItem(group.Id, TagCategory.TAG));
            }

            int planeIndex = args.PlainID;
            foreach (var plane in gcf.Planes)
            {
                var id = "p" + planeIndex++;
                gcfThreeJsPlaneIds[plane.Id] = id;
                // Corner numbers with no imported vertex fall back to "v" plus the raw number, so
                // they are not renumbered.
                var corners = plane.Corner_Ids.Select(x => vertexIds.TryGetValue(x, out var v) ? v : "v" + x).ToList();
                var groupId = planeGroups.TryGetValue(plane.Id, out var g) ? g : folder.Id;
                // A non-zero IsAudience makes an Audience plane (Standing when it is 2, otherwise
                // Seated); otherwise a non-zero IsVirtual makes a Virtual plane; otherwise the
                // plane is Architectural.
                var planeData = new ThreeJsPlaneDataOld
                {
                    Id = id,
                    Name = id,
                    Value = corners.Distinct().ToList(),
                    TriangulatedValues = string.Join(",", plane.Triangulated_Corner_Ids.Select(x => vertexIds.TryGetValue(x, out var v) ? v : "v" + x)),
                    Normals = plane.Normal.ToArray(),
                    NormalDirValue = plane.UI_Norm_dir,
                    ACENormalDirValue = plane.ACE_Norm_Dir,
                    IsMapped = plane.IsMapped,
                    Type = (int)(plane.IsAudience != 0 ? PlaneType.Audience : plane.IsVirtual != 0 ? PlaneType.Virtual : PlaneType.Architectural),
                    ListeningHeightType = plane.IsAudience == 2 ? "Standing" : "Seated",
                    GroupId = groupId,
                    D = plane.D,
                    D_Map = plane.D_Map,
                    VenueDrawingId = plane.VenueDrawingId,
                    Position = new Position(),
                    Loops = plane.Loops,
                    Projection2D = plane.Projection2D,
                };
                threeJs.PlaneDataCollection[id] = planeData;
                threeJs.Groups[groupId].TreeViewItems.AddLast(new TreeViewItem(id, TagCategory.Plane));

                // Distinct removed a repeated corner, so [v1, v2, v3, v1] became [v1, v2, v3]; the
                // full list goes to the second model, with the group number plus one as tag, so
                // g_4 gives t_5.
                if (corners.Count != planeData.Value.Count)
                {
                    threeJsWithDuplicateVertices.PlaneDataCollection[id] = new ThreeJsPlaneData
                    {
                        Id = id,
                        Value = corners,
                        Normals = planeData.Normals,
                        NormalDirValue = planeData.NormalDirValue,
                        ACENormalDirValue = planeData.ACENormalDirValue,
                        IsMapped = planeData.IsMapped,
                        Type = planeData.Type,
                        ListeningHeightType = planeData.ListeningHeightType,
                        TagId = "t_" + (GetNumber(groupId) + 1),
                        Loops = planeData.Loops,
                    };
                    // Fallback corners that are not among the imported vertices are not copied.
                    foreach (var corner in corners.Where(threeJs.Vertices.ContainsKey))
                    {
                        threeJsWithDuplicateVertices.Vertices[corner] = threeJs.Vertices[corner];
                    }
                }
            }

            int blockIndex = args.BlockId;
            foreach (var block in gcf.Blocks.Values)
            {
                block.Id = "b_" + blockIndex++;
                // The GCF block tag is a group key; it becomes that group's new id, or the folder
                // when absent or unknown.
                block.TagId = block.TagId != null && groupIds.TryGetValue(block.TagId, out var tagId) ? tagId : folder.Id;
                threeJs.Blocks[block.Id] = block;
            }
            return threeJs;
        }

        /// <summary>
        /// Joins every digit into one number: "g_12" and "v1_2" both give 12, while an id without
        /// digits, or with too many for a long, gives 0.
        /// </summary>
        private static long GetNumber(string id)
        {
            long.TryParse(new string(id.Where(char.IsDigit).ToArray()), out long number);
            return number;
        }
    }
}
