/*
 * Response describing the effect of a tag update: ids of impacted objects, planes, blocks and
 * special geometries, the target and impacted tag ids, and the updated tags keyed by string.
 */
using Newtonsoft.Json;
using PredictionDTO.Groups;
using System.Collections.Generic;

namespace PredictionDTO.Tags
{
    public class UpdateTagResponse
    {
        /// <summary>
        /// Every impacted-id collection and both tag ids are nullable with no default, so readers
        /// must handle null when the response omits them; only Tags starts non-null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("impactedObjectIds")]
        public List<string>? ImpactedObjectIds { get; set; }
        [Newtonsoft.Json.JsonProperty("impactedPlaneIds")]
        public IEnumerable<string>? ImpactedPlaneIds { get; set; }
        [Newtonsoft.Json.JsonProperty("targetTagId")]
        public string? TargetTagId { get; set; }
        [Newtonsoft.Json.JsonProperty("impactedBlockIds")]
        public IEnumerable<string>? ImpactedBlockIds { get; set; }
        [Newtonsoft.Json.JsonProperty("impactedSpecialGeometryIds")]
        public IEnumerable<string>? ImpactedSpecialGeometryIds { get; set; }
        [Newtonsoft.Json.JsonProperty("impactedTagId")]
        public string? ImpactedTagId { get; set; }
        [Newtonsoft.Json.JsonProperty("tags")]
        public Dictionary<string, Tag> Tags { get; set; } = new Dictionary<string, Tag>();
    }
}
