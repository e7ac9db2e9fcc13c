using Newtonsoft.Json;
using PredictionSystems;

namespace PredictionVersionManager.Version1_0_0_0
{
    /// <summary>
    /// Class will hold array frame properties
    /// </summary>
    public class ArrayFrameOptionsDTO_V1_0_0_0
    {
        /// <summary>
        /// Gets or sets Id of array.
        /// </summary>
        [JsonProperty("systemGroupArrayId")]
        public string SystemGroupArrayId { get; set; }

        /// <summary>
        /// Gets or sets weight of main cables for the array framework.
        /// </summary>
        [JsonProperty("cableWeight")]
        public float CableWeight { get; set; }

        /// <summary>
        /// Gets or sets suspension mode
        /// </summary>
        [JsonProperty("suspensionMode")]
        public int SuspensionMode { get; set; }

        /// <summary>
        /// Gets or sets suspension points for the array framework.
        /// </summary>
        [JsonProperty("suspensionPoints")]
        public ArrayFrameSuspensionType SuspensionPoints { get; set; }

        /// <summary>
        /// Gets or sets array frame type for the array framework.
        /// </summary>
        [JsonProperty("arrayFrameType")]
        public string ArrayFrameType { get; set; }

        /// <summary>
        /// Gets or sets pullback frame for the array framework.
        /// </summary>
        [JsonProperty("pullbackFrame")]
        public string PullbackFrame { get; set; }

        /// <summary>
        /// Gets or sets make type for the array framework.
        /// </summary>
        [JsonProperty("makeType")]
        public int MakeType { get; set; }
    }
}
