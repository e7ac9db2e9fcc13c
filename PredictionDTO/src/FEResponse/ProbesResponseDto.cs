/*
 * Front-end response that sends probe markers, typed MarkersDTO, under the key data beside the
 * base status fields.
 */
using PredictionDTO.AcousticsDTO;

namespace PredictionDTO.FEResponse
{
    public class ProbesResponseDTO : FEResponseDTO
    {
        public ProbesResponseDTO(MarkersDTO probesDTO, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            Data = probesDTO;
        }

        [JsonProperty("data")]
        public MarkersDTO Data { get; set; }
    }
}
