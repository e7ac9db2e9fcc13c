/*
 * Describes one channel by id and preset name: position, aim, Wimag and Wreal are nullable, so
 * null marks a missing value distinct from zero, and the mirror and plain transducer lists start
 * empty under snake_case JSON keys.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PredictionDTO.Ucf
{
    public class ChannelsAce
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        public double? PosX { get; set; }

        public double? PosY { get; set; }

        public double? PosZ { get; set; }

        public double? AimX { get; set; }

        public double? AimY { get; set; }

        public double? AimZ { get; set; }

        public string PresetName { get; set; }

        public double? Wimag { get; set; }

        public double? Wreal { get; set; }

        [JsonProperty("mirrortransducers_ace")]
        public IList<MirrortransducersAce> MirrorTransducersAce { get; set; } = new List<MirrortransducersAce>();

        [JsonProperty("transducers_ace")]
        public IList<TransducersAce> TransducersAce { get; set; } = new List<TransducersAce>();
    }
}
