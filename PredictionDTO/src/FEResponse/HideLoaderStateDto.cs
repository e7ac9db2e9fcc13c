/*
 * Front-end response that carries a single hideLoader flag beside the base event type, status and
 * message.
 */
namespace PredictionDTO.FEResponse
{
    public class HideLoaderStateDTO : FEResponseDTO
    {
        public HideLoaderStateDTO(bool hideLoader, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            HideLoader = hideLoader;
        }

        [JsonProperty("hideLoader")]
        public bool HideLoader { get; set; }
    }
}
