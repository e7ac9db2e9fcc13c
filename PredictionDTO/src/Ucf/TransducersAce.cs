/*
 * Result for one transducer: a name, nullable position, aim and top vectors, a headroom value, and
 * coverage points under "coverage_points". It matches MirrortransducersAce apart from Name and
 * Headroom.
 */
using Newtonsoft.Json;
using PredictionDTO.Groups;

namespace PredictionDTO.Ucf
{
	public class TransducersAce
	{
		[JsonProperty("id")]
		public string Id { get; set; }
		public string Name { get; set; }
		public double? PosX { get; set; }
		public double? PosY { get; set; }
		public double? PosZ { get; set; }
		public double? AimX { get; set; }
		public double? AimY { get; set; }
		public double? AimZ { get; set; }
		public double? TopX { get; set; }
		public double? TopY { get; set; }
		public double? TopZ { get; set; }
		public double? Headroom { get; set; }
		[Newtonsoft.Json.JsonProperty("coverage_points")]
		public Ucf.CoveragePoints CoveragePoints { get; set; } = new CoveragePoints();
	}
}
