using Newtonsoft.Json;
using System.Collections.Generic;

namespace PredictionDTO.RequestsDTO
{
	/// <summary>
	/// ConvertToPlanesRequestModel.
	/// </summary>
	public class ConvertToPlanesRequestModel
	{
		/// <summary>
		/// Gets or sets the value of socIds.
		/// </summary>
		[JsonProperty("socIds")]
		public List<string> SocIds { get; set; }

		/// <summary>
		/// Gets or sets the value of deleteSoc.
		/// </summary>
		[JsonProperty("deleteSoc")]
		public bool DeleteSoc { get; set; }
	}
}
