using Newtonsoft.Json;
using System.Collections.Generic;

namespace PredictionDTO.RequestsDTO
{
    /// <summary>
    /// Represents cut copy model.
    /// </summary>
    public class CutCopyRequestModel
    {
        /// <summary>
        /// Gets or sets the value of PlaneIds.
        /// </summary>
        [JsonProperty("planeIds")]
        public List<string> PlaneIds { get; set; }

        /// <summary>
        /// Gets or sets the value of BlockIds.
        /// </summary>
        [JsonProperty("blockIds")]
        public List<string> BlockIds { get; set; }
    }
}
