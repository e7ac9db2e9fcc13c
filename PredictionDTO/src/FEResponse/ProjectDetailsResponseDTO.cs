/*
 * Front-end response that wraps project details under the key data. The type is reached through
 * the Projects namespace qualifier.
 */
namespace PredictionDTO.FEResponse
{
    public class ProjectDetailsResponseDto : FEResponseDTO
    {
        public ProjectDetailsResponseDto(Projects.ProjectDetailsDto projectDetails, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            Data = projectDetails;
        }

        [JsonProperty("data")]
        public Projects.ProjectDetailsDto Data { get; set; }
    }
}
