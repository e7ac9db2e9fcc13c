/*
 * Front-end response that carries a list of delay optimizer lock delay models under the JSON key
 * data, next to the event type, status and message passed to the base class.
 */
using PredictionDTO.RequestsDTO;

namespace PredictionDTO.FEResponse
{
    public class DelayOptimizerLockDelayResponseDto : FEResponseDTO
    {
        public DelayOptimizerLockDelayResponseDto(List<DelayOptimizerLockDelayModel> lockDelayModels, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            Data = lockDelayModels;
        }

        [JsonProperty("data")]
        public List<DelayOptimizerLockDelayModel> Data { get; set; }
    }
}
