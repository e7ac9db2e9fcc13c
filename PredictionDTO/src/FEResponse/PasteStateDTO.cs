/*
 * Front-end response that carries a general pasteEnabled flag beside the event type, status and
 * message.
 */
namespace PredictionDTO.FEResponse
{
    public class PasteStateDTO : FEResponseDTO
    {
        public PasteStateDTO(bool pasteEnabled, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            PasteEnabled = pasteEnabled;
        }

        [JsonProperty("pasteEnabled")]
        public bool PasteEnabled { get; set; }
    }
}
