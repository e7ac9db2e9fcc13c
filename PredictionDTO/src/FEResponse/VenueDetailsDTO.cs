/*
 * Front-end response that carries a ProjectsDTO under the key "venueDetails", with event type,
 * status and an optional message handled by FEResponseDTO.
 */
using Newtonsoft.Json;
using PredictionDTO.Projects;
using Utilities;

namespace PredictionDTO.FEResponse
{
    public class VenueDetailsDTO : FEResponseDTO
    {
        public VenueDetailsDTO(ProjectsDTO venueDetails, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            VenueDetails = venueDetails;
        }

        [JsonProperty("venueDetails")]
        public ProjectsDTO VenueDetails { get; set; }
    }
}
