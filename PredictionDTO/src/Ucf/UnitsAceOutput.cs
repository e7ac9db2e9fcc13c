/*
 * Per-unit output with nullable position, aim and top vectors and the unit's channel results,
 * which are serialized under "channels_ace" and start as an empty list.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PredictionDTO.Ucf
{
    public class UnitsAceOutput
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        public double? PosX { get; set; }
        public double? PosY { get; set; }
        public double? PosZ { get; set; }

        public double? AimX { get; set; }
        public double? AimY { get; set; }
        public double? AimZ { get; set; }

        public double? TopX { get; set; }
        public double? TopY { get; set; }
        public double? TopZ { get; set; }

        [JsonProperty("channels_ace")]
        public IList<ChannelsAce> ChannelsAce { get; set; } = new List<ChannelsAce>();
    }
}
