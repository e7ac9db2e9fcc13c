/*
 * Front-end response that tells the client whether the PDF export button is enabled. It is
 * serialized as exportPdfButtonState beside the base fields.
 */
namespace PredictionDTO.FEResponse
{
    public class ExportPdfButtonStateDTO : FEResponseDTO
    {
        public ExportPdfButtonStateDTO(bool exportPdfButtonState, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            ExportPdfButtonState = exportPdfButtonState;
        }

        [JsonProperty("exportPdfButtonState")]
        public bool ExportPdfButtonState { get; set; }
    }
}
