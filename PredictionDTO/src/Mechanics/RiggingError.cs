/*
 * Describes one rigging problem as JSON: a key, a message, an optional number and a level. The
 * level stays ERROR unless it is set or read otherwise.
 */
using Newtonsoft.Json;
using PredictionDTO.ArrayTemplate;

namespace PredictionDTO.Mechanics;

public class RiggingError
{
    [JsonProperty("key")]
    public string Key { get; set; }

    [JsonProperty("displayMsg")]
    public string DisplayMessage { get; set; }

    [JsonProperty("numValue")]
    public float? NumberValue { get; set; }

    [JsonProperty("errorLevel")]
    public ErrorLevel_t ErrorLevel { get; set; } = ErrorLevel_t.ERROR;

}
