/*
 * Group ids with one shared boolean value; GroupIds stays null when the key is absent.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PredictionDTO.RequestsDTO
{
    public class GroupCollapseExpandRequestModel
    {
        [JsonProperty("groupIds")]
        public IEnumerable<string> GroupIds { get; set; }

        [JsonProperty("value")]
        public bool Value { get; set; }
    }
}
