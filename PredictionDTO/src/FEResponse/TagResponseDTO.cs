/*
 * Front-end response that carries the result of creating a tag or folder, a
 * CreateTagOrFolderResponse, under the key data.
 */
using PredictionDTO.Tags;

namespace PredictionDTO.FEResponse
{
    public class TagResponseDto : FEResponseDTO
    {
        public TagResponseDto(CreateTagOrFolderResponse tagResponse, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            Data = tagResponse;
        }

        [JsonProperty("data")]
        public CreateTagOrFolderResponse Data { get; set; }
    }
}
