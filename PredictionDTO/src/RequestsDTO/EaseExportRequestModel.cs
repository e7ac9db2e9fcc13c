using Newtonsoft.Json;

namespace PredictionDTO.RequestsDTO
{
    /// <summary>
    /// EaseExportRequestModel.
    /// </summary>
    public class EaseExportRequestModel
    {
        /// <summary>
        /// Gets or sets the project saved path.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets ExportAllGroups.
        /// </summary>
        [JsonProperty("exportAllGroups")]
        public bool ExportAllGroups { get; set; }

        /// <summary>
        /// Gets or sets OnlyXGLC.
        /// </summary>
        [JsonProperty("onlyXGLC")]
        public bool OnlyXGLC { get; set; }
    }
}
