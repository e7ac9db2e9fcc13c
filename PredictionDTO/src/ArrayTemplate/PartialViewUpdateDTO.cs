/*
 * Flags which parts of a view changed, as nullable booleans. NullValueHandling.Ignore leaves any
 * null flag out of the JSON, so a payload lists only the flags that were set, whether true or
 * false. For example, setting only FrameChanged to true writes {"FrameChanged":true}, while a
 * fresh instance writes {}.
 */
using Newtonsoft.Json;
namespace PredictionDTO.ArrayTemplate
{
    public  class PartialViewUpdateDTO
    {
        /// <summary>
        /// Keys use PascalCase and match the C# property names exactly, unlike the camelCase keys
        /// used by most other DTOs here.
        /// </summary>
        [JsonProperty("AcousticRendering", NullValueHandling = NullValueHandling.Ignore)]
        public bool? AcousticRendering { get; set; }

        [JsonProperty("FrameChanged", NullValueHandling = NullValueHandling.Ignore)]
        public bool? FrameChanged { get; set; }
        [JsonProperty("SpeakerAngleChanged", NullValueHandling = NullValueHandling.Ignore)]
        public bool? SpeakerAngleChanged { get; set; }
        [JsonProperty("CableWeightChanged", NullValueHandling = NullValueHandling.Ignore)]
        public bool? CableWeightChanged { get; set; }
        [JsonProperty("BasePlateChanged", NullValueHandling = NullValueHandling.Ignore)]
        public bool? BasePlateChanged { get; set; }
        [JsonProperty("HAngleChanged", NullValueHandling = NullValueHandling.Ignore)]
        public bool? HAngleChanged { get; set; }
        [JsonProperty("VAngleChanged", NullValueHandling = NullValueHandling.Ignore)]
        public bool? VAngleChanged { get; set; }
        [JsonProperty("RAngleChanged", NullValueHandling = NullValueHandling.Ignore)]
        public bool? RAngleChanged { get; set; }
        [JsonProperty("ArrayPositionChanged", NullValueHandling = NullValueHandling.Ignore)]
        public bool? ArrayPositionChanged { get; set; }
        [JsonProperty("CabinetAngleChanged", NullValueHandling = NullValueHandling.Ignore)]
        public bool? CabinetAngleChanged { get; set; }
    }
}
