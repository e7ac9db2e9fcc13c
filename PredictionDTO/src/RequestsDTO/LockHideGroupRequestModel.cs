/*
 * One lock or hide value for the listed groups and planes; both lists start empty, so absent keys
 * leave them empty rather than null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PredictionDTO.RequestsDTO
{
    public class LockHideGroupRequestModel
    {
        [JsonProperty("value")]
        public bool Value { get; set; }

        [JsonProperty("groupIds")]
        public List<string> GroupIds { get; set; } = new List<string>();

        [JsonProperty("planeIds")]
        public List<string> PlaneIds { get; set; } = new List<string>();
    }
}
