/*
 * Front-end response that carries a list of project image data entries under the key data, with
 * the base event, status and message.
 */
namespace PredictionDTO.FEResponse
{
    public class ProjectsImageDataDto : FEResponseDTO
    {
        public ProjectsImageDataDto(List<Projects.ProjectImageData> data, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            Data = data;
        }

        [JsonProperty("data")]
        public List<Projects.ProjectImageData> Data { get; set; }
    }
}
