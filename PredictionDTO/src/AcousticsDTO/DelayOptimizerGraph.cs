/*
 * Holds two numeric lists, read from the JSON keys iterations and DelaySpread.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PredictionDTO.AcousticsDTO;

public class DelayOptimizerGraph
{
    [JsonProperty("iterations")] public List<double> Iterations { get; set; }

    [JsonProperty("DelaySpread")] public List<double> DelaySpread { get; set; }
}
