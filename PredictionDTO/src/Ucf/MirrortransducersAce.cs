/*
 * Nullable position, aim and top vectors for a mirrored transducer, plus its coverage points,
 * which are serialized as "coverage_points" and default to a new instance.
 */
using Newtonsoft.Json;

namespace PredictionDTO.Ucf
{
	public class MirrortransducersAce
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
		[Newtonsoft.Json.JsonProperty("coverage_points")]
        public CoveragePoints CoveragePoints { get; set; } = new CoveragePoints();
    }
}
