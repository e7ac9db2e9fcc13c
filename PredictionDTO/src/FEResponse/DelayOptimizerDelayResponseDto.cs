/*
 * Front-end response that carries a list of delay optimizer delay models under the JSON key data,
 * next to the event type, status and message kept by the base class.
 */
using PredictionDTO.RequestsDTO;

namespace PredictionDTO.FEResponse
{
    public class DelayOptimizerDelayResponseDto : FEResponseDTO
    {
        public DelayOptimizerDelayResponseDto(List<DelayOptimizerDelayModel> delayModels, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            Data = delayModels;
        }

        [JsonProperty("data")]
        public List<DelayOptimizerDelayModel> Data { get; set; }
    }
}
