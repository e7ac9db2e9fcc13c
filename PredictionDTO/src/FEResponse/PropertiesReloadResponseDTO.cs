/*
 * Front-end response that carries one asset id, under the key assetId, alongside the base event
 * type, status and message.
 */
namespace PredictionDTO.FEResponse
{
    public class PropertiesReloadResponseDTO : FEResponseDTO
    {
        public PropertiesReloadResponseDTO(string assetId, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            AssetId = assetId;
        }
        [JsonProperty("assetId")]
        public string AssetId { get; set; }
    }
}
