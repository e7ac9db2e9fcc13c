/*
 * Front-end response that carries a tags-and-objects hide/show result under the JSON key "data",
 * passing event type, status and an optional message to FEResponseDTO.
 */
using Newtonsoft.Json;
using PredictionDTO.Tags;
using Utilities;

namespace PredictionDTO.FEResponse
{
    public class TagsAndObjectsHideShowResponseDto : FEResponseDTO
    {
        public TagsAndObjectsHideShowResponseDto(TagsAndObjectsHideShowResponse data, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            Data = data;
        }

        [JsonProperty("data")]
        public TagsAndObjectsHideShowResponse Data { get; set; }
    }
}
