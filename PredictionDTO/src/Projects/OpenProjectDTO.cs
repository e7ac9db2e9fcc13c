/*
 * Carries the path of a project file to open.
 */
using Newtonsoft.Json;

namespace PredictionDTO.Projects
{
    public class OpenProjectDTO
    {
        [JsonProperty("filePath")]
        public string FilePath
        { get; set; }
    }
}
