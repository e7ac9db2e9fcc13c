/*
 * Front-end response that bundles a PDF payload string with its file name, file path and a
 * dictionary of image strings keyed by integer. Each property is written under its own camelCase
 * key, and event type, status and message go to the base.
 */
namespace PredictionDTO.FEResponse
{
    public class ImageResponseDTO : FEResponseDTO
    {
        public ImageResponseDTO(string pdfData, string fileName, string filePath, Dictionary<int, string> images,
            string eventType, string status, string message = "") : base(eventType, status, message)
        {
            FileName = fileName;
            FilePath = filePath;
            Images = images;
            PdfData = pdfData;
        }

        [JsonProperty("fileName")] public string FileName { get; set; }

        [JsonProperty("filePath")] public string FilePath { get; set; }

        [JsonProperty("images")] public Dictionary<int, string> Images { get; set; }

        [JsonProperty("pdfData")] public string PdfData { get; set; }
    }
}
