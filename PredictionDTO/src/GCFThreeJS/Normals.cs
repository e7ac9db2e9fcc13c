/*
 * Pairs an id with a list of numbers, bound to the JSON keys "id" and "value"; the list starts
 * empty, and Clone returns a new Normals with the same Id and Value.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace PredictionDTO.GCFThreeJS
{
    public class Normals : ICloneable
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("value")]
        public List<double> Value { get; set; } = new List<double>();

        public object Clone()
        {
            Normals normals = new Normals();
            normals.Id = this.Id;
            normals.Value = this.Value;
            return normals;
        }
    }
}
