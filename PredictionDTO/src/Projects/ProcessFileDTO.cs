/*
 * Pairs a file path with an action given as free text that is not checked here.
 */
using Newtonsoft.Json;

namespace PredictionDTO.Projects
{
    public class ProcessFileDTO
    {
        [JsonProperty("filePath")]
        public string FilePath { get; set; }

        [JsonProperty("action")]
        public string Action { get; set; }
    }
}
