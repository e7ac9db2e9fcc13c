using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using Utilities;

namespace PredictionDTO.Tags
{
	/// <summary>
	/// TagsAndObjectsHideShowResponse.
	/// </summary>
	public class TagsAndObjectsHideShowResponse
    {
        /// <summary>
        /// Gets or sets TagsHidden.
        /// </summary>
        [JsonProperty("tagsHidden")]
        public Dictionary<string, ButtonState> TagsHidden { get; set; } = new Dictionary<string, ButtonState>();

        /// <summary>
        /// Gets or sets ObjectsHidden.
        /// </summary>
        [JsonProperty("objectsHidden")]
        public Dictionary<string, ButtonState> ObjectsHidden { get; set; } = new Dictionary<string, ButtonState>();

        /// <summary>
        /// Gets or sets TagsSolo.
        /// </summary>
        [JsonProperty("tagsSolo")]
        public Dictionary<string, bool> TagsSolo { get; set; } = new Dictionary<string, bool>();
    }
}
