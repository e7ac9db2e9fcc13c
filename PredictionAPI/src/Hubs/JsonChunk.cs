using Newtonsoft.Json;

namespace PredictionAPI.Hubs
{
    /// <summary>
    /// DTO for Json Chunk Data
    /// </summary>
    public class JsonChunk
    {
        /// <summary>
        /// Index of chunk element based on FE number
        /// </summary>
        [JsonProperty("index")]
        public int Index { get; set; }

        /// <summary>
        /// Stringified json chunk as utf-8
        /// </summary>
        [JsonProperty("payload")]
        public string Payload { get; set; } // Base64 or UTF-8

        /// <summary>
        /// Total chunks FE receives
        /// </summary>
        [JsonProperty("totalChunks")]
        public int TotalChunks { get; set; }
    }
}
