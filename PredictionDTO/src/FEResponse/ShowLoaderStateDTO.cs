/*
 * Front-end response that carries a ShowLoaderData object. That object tells the client whether to
 * show a loader, gives its primary text and sub text, and sets a high-priority flag, each under
 * its own camelCase key.
 */
namespace PredictionDTO.FEResponse
{
    public class ShowLoaderStateDTO : FEResponseDTO
    {
        public ShowLoaderStateDTO(ShowLoaderData showLoaderData, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            ShowLoaderData = showLoaderData;
        }

        [JsonProperty("showLoaderData")]
        public ShowLoaderData ShowLoaderData { get; set; }
    }
    public class ShowLoaderData {
        [JsonProperty("showLoader")] public bool ShowLoader { get; set; }
        [JsonProperty("primaryText")] public string PrimaryText { get; set; }
        [JsonProperty("subText")] public string SubText { get; set; }
        [JsonProperty("isHighPriority")] public bool IsHighPriority { get; set; }
    }
}
