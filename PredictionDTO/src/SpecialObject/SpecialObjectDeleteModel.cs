using Newtonsoft.Json;
using System.Collections.Generic;

namespace PredictionDTO.SpecialObject
{
	/// <summary>
	/// SpecialObjectDeleteModel.
	/// </summary>
	public class SpecialObjectDeleteModel
    {
        /// <summary>
        /// Gets or sets SOCIds.
        /// </summary>
        [JsonProperty("socIds")]
        public List<string> SOCIds { get; set; }
    }
}
