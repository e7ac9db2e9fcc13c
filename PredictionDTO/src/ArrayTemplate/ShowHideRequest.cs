/*
 * Carries a show/hide flag and target ids, serialized by Newtonsoft.Json under the lowercase names
 * "value" and "ids".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PredictionDTO.ArrayTemplate
{
    public class ShowHideRequest
    {

        [JsonProperty("value")]
        public bool Value { get; set; }

        [JsonProperty("ids")]
        public List<string> Ids { get; set; } = [];
    }
}
