/*
 * Maps the JSON key id to SystemGroupArrayId and predelay to PreDelay for one array.
 */
using Newtonsoft.Json;

namespace PredictionDTO.AcousticsDTO;

public class DelayOptimizerDelay
{
    [JsonProperty("id")] public string SystemGroupArrayId { get; set; }

    [JsonProperty("predelay")] public double PreDelay { get; set; }
}
