/*
 * Request to hide or show tags: IsHidden is the requested state and TagData lists the tags it
 * applies to, starting as an empty list.
 */
using System.Collections.Generic;

namespace PredictionDTO.Tags
{
	public class HideTagRequest
	{
		[Newtonsoft.Json.JsonProperty("isHidden")]
		public bool IsHidden { get; set; }
		[Newtonsoft.Json.JsonProperty("tagData")]
		public List<BaseTag> TagData { get; set; } = new List<BaseTag>();
	}
}
