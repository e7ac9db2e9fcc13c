/*
 * Front-end response that pairs a generated loudspeaker id, sent as id, with its mechanics
 * OtherDetails object, sent as otherDetails. Event type, status and message go to the base.
 */
using PredictionDTO.Mechanics;

namespace PredictionDTO.FEResponse
{
    public class OtherDetailsResponseDTO : FEResponseDTO
    {
        public OtherDetailsResponseDTO(string generatedLoudSpeakerId, OtherDetails otherDetails, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            Id = generatedLoudSpeakerId;
            OtherDetails = otherDetails;
        }

        [JsonProperty("id")] public string Id { get; set; }
        [JsonProperty("otherDetails")] public OtherDetails OtherDetails { get; set; }
    }
}
