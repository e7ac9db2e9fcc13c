/*
 * JSON shape of one exported array input: id and directivity method as text, gain and delay as
 * doubles.
 */
using Newtonsoft.Json;

namespace PredictionDTO.Ucf
{
    public class ArrayInputDTOExport
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("gain")]
        public double Gain { get; set; }

        [JsonProperty("delay")]
        public double Delay { get; set; }

        [JsonProperty("directivityMethod")]
        public string DirectivityMethod { get; set; }
    }
}
