/*
 * Front-end response whose payload is a single string written under "data", with event type,
 * status and an optional message passed to the base.
 */
using Newtonsoft.Json;

namespace PredictionDTO.FEResponse
{
    public class TexturesPathResponseDTO : FEResponseDTO
    {
        public TexturesPathResponseDTO(string data, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            Data = data;
        }

        [JsonProperty("data")]
        public string Data { get; set; }
    }
}
