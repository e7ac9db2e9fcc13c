using Newtonsoft.Json;

namespace PredictionDTO.RequestsDTO
{
	/// <summary>
	/// Identifies one corner to remove, by its plane id and vertex id.
	/// </summary>
	public class DeleteCornerRequestModel
	{
		/// <summary>
		/// Gets or sets the value of PlaneId.
		/// </summary>
		[JsonProperty("planeId")]
		public string PlaneId { get; set; }

		/// <summary>
		/// Gets or sets the vertexId value.
		/// </summary>
		[JsonProperty("vertexId")]
		public string VertexId { get; set; }
	}
}
