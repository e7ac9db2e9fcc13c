/*
 * Front-end response that carries an SplOdResponseToFE object for SPL versus distance results
 * under the key data, beside the base event, status and message.
 */
using PredictionDTO.AcousticsDTO;

namespace PredictionDTO.FEResponse
{
    public class SplvsDistanceAceResponseDTO : FEResponseDTO
    {
        public SplvsDistanceAceResponseDTO(SplOdResponseToFE splOdResponseToFE, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            Data = splOdResponseToFE;
        }

        [JsonProperty("data")]
        public SplOdResponseToFE Data { get; set; }
    }
}
