/*
 * Front-end progress update that carries an integer progressPercentage beside event type, status
 * and message. No range is enforced on the value here.
 */
namespace PredictionDTO.FEResponse
{
    public class ProgressDto : FEResponseDTO
    {
        public ProgressDto(int progressPercentage, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            ProgressPercentage = progressPercentage;
        }

        [JsonProperty("progressPercentage")]
        public int ProgressPercentage { get; set; }
    }
}
