/*
 * One lock or hide value for the selected ids; the list starts empty rather than null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PredictionDTO.RequestsDTO
{
    public class LockHidePlaneRequestModel
    {
        [JsonProperty("value")]
        public bool Value { get; set; }

        [JsonProperty("selectedIds")]
        public List<string> SelectedIds { get; set; } = new List<string>();
    }
}
