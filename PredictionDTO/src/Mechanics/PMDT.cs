/*
 * Maps a named variable and its list of numbers from the JSON keys VARIABLE_NAME and T; T starts
 * as an empty list.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PredictionDTO.Mechanics
{
    public class PMDT
    {
        [JsonProperty("VARIABLE_NAME")]
        public string VariableName { get; set; }

        [JsonProperty("T")]
        public IList<double> T { get; set; } = new List<double>();
    }
}
