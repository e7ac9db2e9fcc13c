/*
 * Request body for creating a tag or folder: an optional category and parent id, plus three id
 * lists naming the geometries, objects and tags to include.
 */
using System.Collections.Generic;

namespace PredictionDTO.Tags
{
    public class CreateTagRequest
    {
        [Newtonsoft.Json.JsonProperty("tagCategory")]
        public string? TagCategory { get; set; }
        [Newtonsoft.Json.JsonProperty("parentId")]
        public string? ParentId { get; set; }
        /// <summary>
        /// The three id lists start empty, so an untouched list serializes as [] while unset
        /// TagCategory and ParentId serialize as null under default Newtonsoft settings.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("geometryIds")]
        public List<string> GeometryIds { get; set; } = new List<string>();
        [Newtonsoft.Json.JsonProperty("objectIds")]
        public List<string> ObjectIds { get; set; } = new List<string>();
        [Newtonsoft.Json.JsonProperty("tagIds")]
        public List<string> TagIds { get; set; } = new List<string>();
    }
}
