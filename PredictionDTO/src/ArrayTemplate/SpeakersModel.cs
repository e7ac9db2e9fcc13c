/*
 * An id and a string value, serialized by Newtonsoft.Json as "id" and "value".
 */
using Newtonsoft.Json;

namespace PredictionDTO.ArrayTemplate
{
    public class SpeakersModel
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
