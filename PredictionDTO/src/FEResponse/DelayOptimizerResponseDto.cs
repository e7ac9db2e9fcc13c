/*
 * Front-end response that carries one DelayOptimizerAceResponse under the JSON key data, together
 * with the event type, status and message held by the base.
 */
using PredictionDTO.AcousticsDTO;

namespace PredictionDTO.FEResponse
{
    public class DelayOptimizerResponseDto : FEResponseDTO
    {
        public DelayOptimizerResponseDto(DelayOptimizerAceResponse delayOptimizerAceResponse, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            Data = delayOptimizerAceResponse;
        }

        [JsonProperty("data")]
        public DelayOptimizerAceResponse Data { get; set; }
    }
}
