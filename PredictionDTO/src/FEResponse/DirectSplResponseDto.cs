/*
 * Front-end response that carries a DirectSPLResponseToFE object under the key data, with the
 * event type, status and message passed to the base.
 */
using PredictionDTO.AcousticsDTO;

namespace PredictionDTO.FEResponse
{
    public class DirectSPLResponseDTO : FEResponseDTO
    {
        public DirectSPLResponseDTO(DirectSPLResponseToFE directSPLAceResponse, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            Data = directSPLAceResponse;
        }

        [JsonProperty("data")]
        public DirectSPLResponseToFE Data { get; set; }
    }
}
