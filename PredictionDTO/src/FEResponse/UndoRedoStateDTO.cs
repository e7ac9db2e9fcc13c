/*
 * Front-end response that describes the undo/redo state of one page type: whether each direction
 * is enabled and the item list for each. The flags and lists are independent values set by the
 * caller.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PredictionDTO.FEResponse
{
    public class UndoRedoStateDTO :FEResponseDTO
    {
        /// <summary>
        /// Flags and lists are stored as given; the lists are kept by reference, so the caller's
        /// later changes to them show through.
        /// </summary>
        public UndoRedoStateDTO(string pageType, bool undoEnabled, bool redoEnabled, List<string> undoItems, List<string> redoItems, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            PageType = pageType;
            UndoEnabled = undoEnabled;
            RedoEnabled = redoEnabled;
            UndoItems = undoItems;
            RedoItems = redoItems;
        }

        [JsonProperty("pageType")]
        public string PageType { get; set; }

        [JsonProperty("undoEnabled")]
        public bool UndoEnabled { get; set; }

        [JsonProperty("redoEnabled")]
        public bool RedoEnabled { get; set; }

        [JsonProperty("undoItems")]
        public List<string> UndoItems { get; set; }

        [JsonProperty("redoItems")]
        public List<string> RedoItems { get; set; }

    }
}
