/*
 * Holds the same import options as ImportProjectDTO, except that the file arrives as content plus
 * a name rather than a path, and there is no source field.
 */
using Newtonsoft.Json;
using Utilities;

namespace PredictionDTO.Projects
{
    public class LoadVenueOnDragAndDropDTO
    {
        [JsonProperty("fileContent")]
        public string FileContent { get; set; }

        [JsonProperty("fileName")]
        public string FileName { get; set; }

        [JsonProperty("planesGroupBy")]
        public ImportGroupBy PlanesGroupBy { get; set; }

        [JsonProperty("importLines")]
        public bool ImportLines { get; set; }

        [JsonProperty("createTagForLines")]
        public bool CreateTagForLines { get; set; }

        [JsonProperty("linesGroupBy")]
        public ImportGroupBy LinesGroupBy { get; set; }

        /// <summary>
        /// A missing "unit" key keeps Feet from the initializer, while PlanesGroupBy and
        /// LinesGroupBy get the enum's zero value when absent.
        /// </summary>
        [JsonProperty("unit")]
        public ImportUnits Unit { get; set; } = ImportUnits.Feet;
    }
}
