/*
 * Front-end response that tells the client whether pasting group positions is enabled, through the
 * pasteEnabled flag beside the base fields.
 */
namespace PredictionDTO.FEResponse
{
    public class PasteGroupPositionsStateDTO : FEResponseDTO
    {
        public PasteGroupPositionsStateDTO(bool pasteEnabled, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            PasteEnabled = pasteEnabled;
        }

        [JsonProperty("pasteEnabled")]
        public bool PasteEnabled { get; set; }
    }
}
