/*
 * Front-end response that reports an error tray count as a plain integer under the key data, next
 * to the base status fields.
 */
using PredictionDTO.ArrayTemplate;

namespace PredictionDTO.FEResponse
{
    public class ErrorTrayCountResponseDTO : FEResponseDTO
    {
        public ErrorTrayCountResponseDTO(int count, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            Data = count;
        }

        [JsonProperty("data")]
        public int Data { get; set; }
    }
}
