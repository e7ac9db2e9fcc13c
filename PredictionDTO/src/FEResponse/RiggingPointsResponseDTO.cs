/*
 * Front-end response that carries a FrameDetailsME object from the mechanics DTOs under the key
 * riggingPoints, beside event type, status and message.
 */
using PredictionDTO.Mechanics;

namespace PredictionDTO.FEResponse
{
    public class RiggingPointsResponseDTO : FEResponseDTO
    {
        public RiggingPointsResponseDTO(FrameDetailsME riggingPoints, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            RiggingPoints = riggingPoints;
        }

        [JsonProperty("riggingPoints")]
        public FrameDetailsME RiggingPoints { get; set; }
    }
}
