/*
 * Save request carrying the target file path, an image data string and the venue name.
 */
using Newtonsoft.Json;

namespace PredictionDTO.Projects
{
    public class SaveProjectDTO
    {
        [JsonProperty("filePath")]
        public string FilePath { get; set; }

        [JsonProperty("imageData")]
        public string ImageData { get; set; }

        [JsonProperty("venueName")]
        public string VenueName { get; set; }
    }
}
