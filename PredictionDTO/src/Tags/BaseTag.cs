/*
 * Minimal tag reference made of an id and a category, serialized as "id" and "tagCategory".
 */
using Newtonsoft.Json;

namespace PredictionDTO.Tags
{
	public class BaseTag
	{
		[JsonProperty("id")]
		public string Id { get; set; }
		[JsonProperty("tagCategory")]
		public string TagCategory { get; set; }
	}
}
