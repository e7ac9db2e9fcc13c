/*
 * Front-end response that tells the client whether pasting array positions is enabled, through the
 * pasteEnabled flag beside the base fields.
 */
namespace PredictionDTO.FEResponse
{
    public class PasteArrayPositionsStateDTO : FEResponseDTO
    {
        public PasteArrayPositionsStateDTO(bool pasteEnabled, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            PasteEnabled = pasteEnabled;
        }

        [JsonProperty("pasteEnabled")]
        public bool PasteEnabled { get; set; }
    }
}
