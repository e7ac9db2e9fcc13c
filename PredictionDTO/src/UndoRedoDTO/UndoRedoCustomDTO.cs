/*
 * Serializes a page type string and an integer custom action index as JSON.
 */
using Newtonsoft.Json;

namespace PredictionDTO.UndoRedoDTO
{
    public class UndoRedoCustomDTO
    {
        [JsonProperty("pageType")]
        public string PageType { get; set; }

        [JsonProperty("customActionIndex")]
        public int CustomActionIndex { get; set; }
    }
}
