/*
 * Holds only a material id under the JSON key "id"; Clone returns a new instance carrying the same
 * id.
 */
using Newtonsoft.Json;
using System;

namespace PredictionDTO.GCFThreeJS
{
    public class Material : ICloneable
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        public object Clone()
        {
            Material material = new Material();
            material.Id = this.Id;
            return material;
        }
    }
}
