/*
 * Pairs an id with a single numeric value, both bound to JSON keys, and Clone copies the two into
 * a new instance.
 */
using Newtonsoft.Json;
using System;

namespace PredictionDTO.GCFThreeJS
{
    public class NormalDir : ICloneable
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("value")]
        public double Value { get; set; }

        public object Clone()
        {
            NormalDir normalDir = new NormalDir();
            normalDir.Id = this.Id;
            normalDir.Value = this.Value;
            return normalDir;
        }
    }
}
