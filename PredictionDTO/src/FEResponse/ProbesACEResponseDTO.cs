/*
 * Front-end response that wraps a ProbesACEResponse under the key data, with event type, status
 * and message stored by the base class.
 */
using PredictionDTO.AcousticsDTO;

namespace PredictionDTO.FEResponse
{
    public class ProbesACEResponseDTO : FEResponseDTO
    {
        public ProbesACEResponseDTO(ProbesACEResponse probesACEResponse, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            Data = probesACEResponse;
        }

        [JsonProperty("data")]
        public ProbesACEResponse Data { get; set; }
    }
}
