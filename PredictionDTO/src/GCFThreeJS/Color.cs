/*
 * Wraps a list of numbers that JSON carries under the key "color"; the list starts empty.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PredictionDTO.GCFThreeJS
{
    public class Color
    {
        [JsonProperty("color")]
        public List<Double> Value { get; set; } = new List<Double>();
    }
}
