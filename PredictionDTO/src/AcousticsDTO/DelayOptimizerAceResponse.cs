/*
 * Holds the delay optimiser result: one predelay per array id, plus graph data of iterations and
 * delay spread.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PredictionDTO.AcousticsDTO;

public class DelayOptimizerAceResponse
{
    [JsonProperty("delays")] public List<DelayOptimizerDelay> Delays { get; set; }

    [JsonProperty("graph")] public DelayOptimizerGraph Graph { get; set; }
}
