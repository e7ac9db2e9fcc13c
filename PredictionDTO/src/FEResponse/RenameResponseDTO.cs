/*
 * Front-end response that maps ids to names under idToName, so several renamed items can be
 * reported in one event.
 */
namespace PredictionDTO.FEResponse
{
    public class RenameResponseDTO : FEResponseDTO
    {
        public RenameResponseDTO(Dictionary<string, string> idToName, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            IdToName = idToName;
        }

        [JsonProperty("idToName")] public Dictionary<string, string> IdToName { get; set; }
    }
}
