/*
 * Front-end response that carries a request id for an array properties reload. RequestId has no
 * JsonProperty attribute, unlike most sibling responses.
 */
namespace PredictionDTO.FEResponse
{
    public class ReloadArrayPropertiesResponseDTO : FEResponseDTO
    {
        public ReloadArrayPropertiesResponseDTO(string requestId, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            RequestId = requestId;
        }

        public string RequestId { get; set; }
    }
}
