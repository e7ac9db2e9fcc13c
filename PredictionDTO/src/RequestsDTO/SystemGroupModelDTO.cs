/*
 * Requests on system groups: set a colour, mirror along an axis given as text, or delete groups
 * and arrays.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PredictionDTO.RequestsDTO
{
    public class SystemGroupColorModel
    {
        [JsonProperty("systemGroupId")]
        public string SystemGroupId { get; set; }
        [JsonProperty("color")]
        public string Color { get; set; }
    }
    public class SystemGroupMirrorModel
    {
        [JsonProperty("systemGroupId")]
        public string SystemGroupId { get; set; }
        [JsonProperty("axis")]

        public string Axis { get; set; }
    }
    /// <summary>
    /// There are no JsonProperty attributes here, so keys match the property names, and both lists
    /// stay null when absent.
    /// </summary>
    public class SystemGroupsDeleteModel
    {
        public List<string> GroupIds { get; set; }
        public List<string> ArrayIds { get; set; }
    }
}
