/*
 * Front-end response whose data payload is a SaveOptions object. That object reports whether
 * saving is enabled and carries a dirty flag, written as saveOptionEnabled and isDirty.
 */
namespace PredictionDTO.FEResponse
{
    public class SaveOptionStateDTO : FEResponseDTO
    {
        public SaveOptionStateDTO(SaveOptions saveOptions, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            Data = saveOptions;
        }

        [JsonProperty("data")]
        public SaveOptions Data { get; set; }
    }
    public class SaveOptions 
    {
        [JsonProperty("saveOptionEnabled")]
        public bool SaveOptionEnabled { get; set; }
        [JsonProperty("isDirty")]
        public bool IsDirty { get; set; }    
    }
}
