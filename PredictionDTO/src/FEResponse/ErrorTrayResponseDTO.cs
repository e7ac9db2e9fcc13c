/*
 * Front-end response that carries the list of global errors for the error tray under the key data,
 * next to the base event, status and message.
 */
using PredictionDTO.ArrayTemplate;

namespace PredictionDTO.FEResponse
{
    public class ErrorTrayResponseDTO : FEResponseDTO
    {
        public ErrorTrayResponseDTO(List<GlobalErrorsDTO> globalErrorTray, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            Data = globalErrorTray;
        }

        [JsonProperty("data")]
        public List<GlobalErrorsDTO> Data { get; set; }
    }
}
