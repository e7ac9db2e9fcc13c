/*
 * Per-unit output in the newer format: an id, headroom values keyed by string, a subwoofer flag,
 * and the bottom speaker position, acoustical center, aim, top and left vectors. The coordinates
 * are non-nullable, so missing values deserialize as 0, and HeadroomValues stays null unless it is
 * supplied.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PredictionDTO.Ucf
{
    public class NewUnitsAceOutput
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        public Dictionary<string, double> HeadroomValues { get; set; }
        public bool IsSubwoofer { get; set; }
        public double BottomSpkPosX { get; set; }
        public double BottomSpkPosY { get; set; }
        public double BottomSpkPosZ { get; set; }
        public double AcousticalCenterX { get; set; }
        public double AcousticalCenterY { get; set; }
        public double AcousticalCenterZ { get; set; }
        public double AimX { get; set; }
        public double AimY { get; set; }
        public double AimZ { get; set; }
        public double TopX { get; set; }
        public double TopY { get; set; }
        public double TopZ { get; set; }
        public double LeftX { get; set; }
        public double LeftY { get; set; }
        public double LeftZ { get; set; }
    }
}
