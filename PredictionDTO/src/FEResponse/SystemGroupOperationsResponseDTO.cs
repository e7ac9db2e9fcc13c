/*
 * Front-end response that wraps a SystemGroupOperationResponse under the key data, with event
 * type, status and message passed through to the base constructor.
 */
using PredictionDTO.AcousticsDTO;

namespace PredictionDTO.FEResponse
{
    public class SystemGroupOperationsResponseDTO : FEResponseDTO
    {
        public SystemGroupOperationsResponseDTO(SystemGroupOperationResponse systemGroupOperationsResponse, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            Data = systemGroupOperationsResponse;
        }

        [JsonProperty("data")]
        public SystemGroupOperationResponse Data { get; set; }
    }
}
