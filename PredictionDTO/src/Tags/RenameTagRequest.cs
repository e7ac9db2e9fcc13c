/*
 * Request pairing a new Name with the tags listed in TagData.
 */
using System.Collections.Generic;

namespace PredictionDTO.Tags
{
    public class RenameTagRequest
    {
        /// <summary>
        /// TagData has no initializer, so it stays null until it is set or deserialized.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("tagData")]
        public List<BaseTag> TagData { get; set; }
        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }
    }
}
