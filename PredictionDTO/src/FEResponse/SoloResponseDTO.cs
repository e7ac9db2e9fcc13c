/*
 * Front-end response that wraps a SoloResponse from the acoustics DTOs under the key data, beside
 * event type, status and message.
 */
using PredictionDTO.AcousticsDTO;

namespace PredictionDTO.FEResponse
{
    public class SoloResponseDTO : FEResponseDTO
    {
        public SoloResponseDTO(SoloResponse soloResponse, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            Data = soloResponse;
        }

        [JsonProperty("data")]
        public SoloResponse Data { get; set; }
    }
}
