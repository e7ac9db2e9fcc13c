/*
 * A ruler line from a start coordinate to an end coordinate, both null until set.
 */
using Newtonsoft.Json;

namespace PredictionDTO.Venue
{
	public class RulerDTO
	{
	    [JsonProperty("startPoint")]
		public CoordinateDTO StartPoint { get; set; }
	    [JsonProperty("endPoint")]
		public CoordinateDTO EndPoint { get; set; }

	}
}
