/*
 * Holds one vertex id and its coordinate list. Assigning Value rounds each entry to 8 decimals,
 * with midpoints away from zero, into a new list. Clone copies the entries into a fresh vertex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace PredictionDTO.GCFThreeJS
{
    public class ThreeJsVertex: ICloneable
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        private List<double> _value = new List<double>();

        [JsonProperty("value")]
        public List<double> Value
        {
            get => _value;
            // Null throws NullReferenceException. A list of any length is accepted, and
            // 1.0000000049 becomes 1.0.
            set
            {
                List<double> tempValue = new List<double>(value.Count);
                foreach (var ele in value)
                {
                    tempValue.Add(Math.Round(ele, 8, MidpointRounding.AwayFromZero));
                }
                _value = tempValue;
            }
        }

        public object Clone()
        {
            var vertex = new ThreeJsVertex();
            vertex.Id = Id;

            // Adds through the getter bypass rounding, so values are copied exactly as the source
            // holds them.
            foreach (var ele in Value)
            {
                vertex.Value.Add(ele);
            }
            return vertex;
        }
    }
}
