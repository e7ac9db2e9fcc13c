/*
 * Request that sets solo state through IsSolo for the single tag in TagData.
 */
namespace PredictionDTO.Tags
{
    public class SoloTagRequest
    {
        [Newtonsoft.Json.JsonProperty("isSolo")]
        public bool IsSolo { get; set; }
        /// <summary>
        /// Though declared nullable, TagData defaults to a new BaseTag whose Id and TagCategory are
        /// null until filled in.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("tagData")]
        public BaseTag? TagData { get; set; } = new BaseTag();
    }
}
