using Newtonsoft.Json;

namespace PredictionDTO.Settings
{
	/// <summary>
	/// PhysicalQuantities.
	/// </summary>
	public class PhysicalQuantities
    {
        /// <summary>
        /// Gets or sets distance.
        /// </summary>
        [JsonProperty("distance")]
        public string Distance { get; set; }

        /// <summary>
        /// Gets or sets weight.
        /// </summary>
        [JsonProperty("weight")]
        public string Weight { get; set; }

        /// <summary>
        /// Gets or sets temperature.
        /// </summary>
        [JsonProperty("temperature")]
        public string Temperature { get; set; }
    }
}
