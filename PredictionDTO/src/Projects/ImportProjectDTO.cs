/*
 * Options for importing a project from a file path: the source, how planes and lines are grouped,
 * whether lines are imported and tagged, and the length unit.
 */
using Newtonsoft.Json;
using Utilities;

namespace PredictionDTO.Projects
{
    public class ImportProjectDTO
    {

        [JsonProperty("filePath")]
        public string FilePath { get; set; }

        [JsonProperty("importFrom")]
        public string ImportFrom { get; set; }

        [JsonProperty("planesGroupBy")]
        public ImportGroupBy PlanesGroupBy { get; set; }

        [JsonProperty("importLines")]
        public bool ImportLines { get; set; }

        [JsonProperty("createTagForLines")]
        public bool CreateTagForLines { get; set; }

        [JsonProperty("linesGroupBy")]
        public ImportGroupBy LinesGroupBy { get; set; }

        /// <summary>
        /// When the JSON omits "unit", the initializer leaves Feet in place, while the two group-by
        /// enums fall back to their zero value instead.
        /// </summary>
        [JsonProperty("unit")]
        public ImportUnits Unit { get; set; } = ImportUnits.Feet;
    }


}
