/*
 * Models a geometry document for JSON. Gcf gathers planes, vertices, blocks keyed by id and groups
 * keyed by id, and each of these collections starts empty. Miscellaneous carries just the group
 * and block maps under the same JSON keys. GcfGroup links a named group to its parent and to a set
 * of plane ids.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PredictionDTO.GCFThreeJS
{
    public class Gcf
    {
        public Gcf()
        {
            Planes = new List<Plane>();
            Vertices = new List<Vertex>();
            Blocks = new Dictionary<string, Block>();
        }

        [JsonProperty("planes")]
        public List<Plane> Planes { get; set; }
        [JsonProperty("vertices")]
        public List<Vertex> Vertices { get; set; }
        [JsonProperty("blocks")]
        public Dictionary<string, Block> Blocks { get; set; }
        [JsonProperty("groups")]
        public Dictionary<string, GcfGroup> Groups { get; set; } = new Dictionary<string, GcfGroup>();
    }

    public class Miscellaneous
    {
        [JsonProperty("groups")]
        public Dictionary<string, GcfGroup> GroupsInfo { get; set; } = new Dictionary<string, GcfGroup>();
        [JsonProperty("blocks")]
        public Dictionary<string, Block> BlockInfo { get; set; } = new Dictionary<string, Block>();
    }

    /// <summary>
    /// Has no JsonProperty attributes, so Newtonsoft binds its members under their C# property
    /// names.
    /// </summary>
    public class GcfGroup
    {
        public string ParentGroupId { get; set; }
        public string GroupName { get; set; }

        /// <summary>
        /// Stays null until it is assigned.
        /// </summary>
        public IEnumerable<string> PlaneIds { get; set; }

        public string GroupCategory { get; set; }
    }

}
