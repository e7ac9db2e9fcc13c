/*
 * Converts the mechanical engine's GcfNew into the application's Gcf. Planes and vertices are
 * copied field by field into new objects. Groups and blocks are rebuilt as dictionaries, and the
 * result replaces all four collections of the target gcf.
 */
using PredictionDTO.GCFThreeJS;
using System.Collections.Generic;

namespace PredictionMechanicalConfiguration
{
    public static class GcfUtility
    {
        public static void ConvertMEGcfToSolrozoGcf(Gcf gcf, MechEngLib.GcfNew meGcf)
        {
            var planes = new List<Plane>();
            foreach (var planeNew in meGcf.Planes)
            {
                // The plane keeps its Id, so the plane ids listed in groups still match the
                // converted planes.
                var planeOld = new Plane
                {
                    IsAudience = planeNew.IsAudience,
                    IsMapped = planeNew.IsMapped,
                    IsVirtual = planeNew.IsVirtual,
                    ACE_Norm_Dir = planeNew.ACE_Norm_Dir,
                    UI_Norm_dir = planeNew.UI_Norm_dir,
                    Corners = planeNew.Corners,
                    Corner_Ids = planeNew.Corner_Ids,
                    D = planeNew.D,
                    D_Map = planeNew.D_Map,
                    Normal = planeNew.Normal,
                    Triangulated_Corner_Ids = planeNew.Triangulated_Corner_Ids,
                    VenueDrawingId = planeNew.VenueDrawingId,
                    Id = planeNew.Id,
                    Loops = planeNew.loops
                };
                planes.Add(planeOld);
            }

            var vertices = new List<Vertex>();
            foreach (var vertexNew in meGcf.Vertices)
            {
                var vertexOld = new Vertex()
                {
                    Id = vertexNew.Id,
                    Xyz = vertexNew.Xyz,
                };
                vertices.Add(vertexOld);
            }

            gcf.Planes = planes;
            gcf.Vertices = vertices;
            gcf.Groups = GetGroups(meGcf.Groups);
            gcf.Blocks = GetBlocks(meGcf.Blocks);
        }

        /// <summary>
        /// Keys each block by its TagName, not by its source key. Dictionary.Add throws if two
        /// blocks share a TagName.
        /// </summary>
        private static Dictionary<string, Block> GetBlocks(Dictionary<string, MechEngLib.BlockOfLines> meBlocks)
        {
            Dictionary<string, Block> blocks = new Dictionary<string, Block>();
            foreach (var meBlock in meBlocks)
            {
                Block block = new Block()
                {
                    Points = meBlock.Value.Points,
                    TagName = meBlock.Value.TagName 
                };
                blocks.Add(meBlock.Value.TagName, block);
            }

            return blocks;
        }

        /// <summary>
        /// Each group is named after its source key. PlaneIds is the same List object as the source
        /// value, so a change to one shows in the other. A key that is already present is skipped.
        /// </summary>
        private static Dictionary<string, GcfGroup> GetGroups(Dictionary<string, List<string>> groups)
        {
            Dictionary<string, GcfGroup> groupsDict = new Dictionary<string, GcfGroup>();
            foreach (var group in groups)
            {
                GcfGroup gcfGroup = new GcfGroup()
                {
                    GroupName = group.Key,
                    PlaneIds = group.Value
                };
                if (!groupsDict.ContainsKey(group.Key))
                {
                    groupsDict.Add(group.Key, gcfGroup);
                }
            }

            return groupsDict;
        }
    }
}
