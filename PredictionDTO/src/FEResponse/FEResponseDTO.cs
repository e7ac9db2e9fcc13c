/*
 * Base of every front-end response in these files. It holds the event type name, status, status
 * message and an optional timeout, each get-only and written under a camelCase key.
 */
using PredictionDTO.Interfaces;

namespace PredictionDTO.FEResponse
{
    public class FEResponseDTO : IFEResponseDTO
    {
        /// <summary>
        /// Every derived constructor in these files omits timeout, so Timeout stays null for all of
        /// them.
        /// </summary>
        public FEResponseDTO(string eventType, string status, string message = "", int? timeout = null)
        {
            EventTypeName = eventType;
            Status = status;
            StatusMessage = message;
            Timeout = timeout;
        }

        [JsonProperty("eventTypeName")] public string EventTypeName { get; }

        [JsonProperty("status")] public string Status { get; }

        [JsonProperty("statusMessage")] public string StatusMessage { get; }

        [JsonProperty("timeout")] public int? Timeout { get; }
    }
}
