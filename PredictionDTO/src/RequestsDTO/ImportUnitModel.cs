/*
 * Carries the file path of a unit to import.
 */
using Newtonsoft.Json;

namespace PredictionDTO.RequestsDTO
{
    public class ImportUnitModel
    {
        [JsonProperty("filePath")]
        public string FilePath { get; set; }
    }
}
