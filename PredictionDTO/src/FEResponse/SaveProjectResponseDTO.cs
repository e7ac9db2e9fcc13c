/*
 * Front-end response that describes a saved project with four strings: file name, file path, venue
 * name and image data. Each is written under its own camelCase key, while event type, status and
 * message pass to the base constructor.
 */
namespace PredictionDTO.FEResponse
{
    public class SaveProjectResponseDTO : FEResponseDTO
    {
        public SaveProjectResponseDTO(string fileName, string filePath, string venueName, string imageData, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            FileName = fileName;
            FilePath = filePath;
            VenueName = venueName;
            ImageData = imageData;
        }

        [JsonProperty("fileName")]
        public string FileName { get; set; }

        [JsonProperty("filePath")]
        public string FilePath { get; set; }

        [JsonProperty("venueName")]
        public string VenueName { get; set; }

        [JsonProperty("imageData")]
        public string ImageData { get; set; }
    }
}
