/*
 * Three lists of doubles serialized under "fba", "r" and "rot", each starting empty rather than
 * null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PredictionDTO.Ucf
{
    public class CoveragePoints
    {
        [JsonProperty("fba")] public List<double> Fba { get; set; } = new List<double>();

        [JsonProperty("r")] public List<double> R { get; set; } = new List<double>();

        [JsonProperty("rot")] public List<double> Rot { get; set; } = new List<double>();
    }
}
