/*
 * Response that carries the resulting tags keyed by string; the dictionary starts empty when the
 * object is constructed directly.
 */
using Newtonsoft.Json;
using PredictionDTO.Groups;
using System.Collections.Generic;

namespace PredictionDTO.Tags
{
    public class CreateTagOrFolderResponse
    {
        [Newtonsoft.Json.JsonProperty("tags")]
        public Dictionary<string, Tag> Tags { get; set; } = new Dictionary<string, Tag>();
    }
}
