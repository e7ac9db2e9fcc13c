/*
 * Front-end response that wraps a ProjectsCollectionDTO of recent projects under the key data,
 * beside the base status fields.
 */
using PredictionDTO.Projects;

namespace PredictionDTO.FEResponse
{
    public class RecentProjectsResponseDTO : FEResponseDTO
    {
        public RecentProjectsResponseDTO(ProjectsCollectionDTO data, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            Data = data;
        }

        [JsonProperty("data")]
        public ProjectsCollectionDTO Data { get; set; }
    }
}
