/*
 * Serializable vertex; Newtonsoft.Json writes Id as "id" and its coordinate list as "xyz".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MechEngLib
{
    public class Vertex
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("xyz")]
        public List<double> Xyz { get; set; } = new List<double>();
    }
}
