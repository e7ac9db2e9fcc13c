using Newtonsoft.Json;

namespace PredictionDTO.Tags
{

	/// <summary>
	/// Request that pairs a tag id with a color string. This type does not check the color's
	/// format.
	/// </summary>
	public class TagColorRequest
	{
		/// <summary>
		/// Gets or sets Id.
		/// </summary>
		[JsonProperty("id")]
		public string Id { get; set; }
		/// <summary>
		/// Gets or sets Color.
		/// </summary>
		[JsonProperty("color")]
		public string Color { get; set; }
	}
}
