/*
 * JSON shape of an array entry: an id, a title and a list of string values, written under the keys
 * "id", "title" and "value".
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Utilities;

namespace PredictionDTO.ArrayTemplate
{
    public class ArraysModel
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("value")]
        public List<string> Value { get; set; }
    }
}
