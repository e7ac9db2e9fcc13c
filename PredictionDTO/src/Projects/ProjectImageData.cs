/*
 * Links a project file path to its image data string under camelCase keys.
 */
using Newtonsoft.Json;

namespace PredictionDTO.Projects
{
    public class ProjectImageData
    {
        [JsonProperty("filePath")]
        public string FilePath { get; set; }
        [JsonProperty("imageData")]
        public string ImageData { get; set; }
    }

}
