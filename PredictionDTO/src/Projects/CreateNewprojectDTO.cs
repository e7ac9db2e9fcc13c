/*
 * Name and description for a new project, read and written under camelCase JSON keys.
 */
using Newtonsoft.Json;

namespace PredictionDTO.Projects
{
    public class CreateNewprojectDTO
    {
        [JsonProperty("projectName")]
        public string ProjectName
        { get; set; }

        [JsonProperty("projectDescription")]
        public string ProjectDescription
        { get; set; }

    }
}
