/*
 * Front-end response that wraps an UpdateTagResponse from the tags DTOs under the key data, beside
 * the base event type, status and message.
 */
using PredictionDTO.Tags;

namespace PredictionDTO.FEResponse
{
    public class UpdateTagResponseDto : FEResponseDTO
    {
        public UpdateTagResponseDto(UpdateTagResponse updateTagResponse, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            Data = updateTagResponse;
        }

        [JsonProperty("data")]
        public UpdateTagResponse Data { get; set; }
    }
}
