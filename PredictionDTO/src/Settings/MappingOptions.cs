using Newtonsoft.Json;

namespace PredictionDTO.Settings
{
    /// <summary>
    /// MappingOptions.
    /// </summary>
    public class MappingOptions
    {
        /// <summary>
        /// Gets or sets a value indicating whether Shadowing.
        /// </summary>
        [JsonProperty("shadowing")]
        public bool Shadowing { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Complex Summing.
        /// </summary>
        [JsonProperty("complexSumming")]
        public bool ComplexSumming { get; set; }

        /// <summary>
        /// Gets or sets GridResolution.
		/// </summary>
		[JsonProperty("gridResolution")]
        public double GridResolution { get; set; }
    }

    /// <summary>
    /// Variant of MappingOptions that uses the same JSON names but holds complexSumming as a
    /// string. Data written with the bool form of this field needs conversion to fit this type.
    /// </summary>
    public class MappingOptionsNew
    {
        [JsonProperty("shadowing")]
        public bool Shadowing { get; set; }

        /// <summary>
        /// Stored as text rather than a bool, so a JSON boolean for this key does not fit this type
        /// without conversion.
        /// </summary>
        [JsonProperty("complexSumming")]
        public string ComplexSumming { get; set; } // value will be string instead of bool

        [JsonProperty("gridResolution")]
        public double GridResolution { get; set; }
    }
}
