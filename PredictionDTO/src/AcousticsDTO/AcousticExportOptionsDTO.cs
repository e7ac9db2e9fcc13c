/*
 * Describes one export option by id and label, with a boolean Includes flag.
 */
using Newtonsoft.Json;

namespace PredictionDTO.AcousticsDTO;

public class AcousticExportOptionsDTO
{
    [JsonProperty("id")] public string Id { get; set; }

    [JsonProperty("label")] public string Label { get; set; }

    [JsonProperty("includes")] public bool Includes { get; set; }
}
