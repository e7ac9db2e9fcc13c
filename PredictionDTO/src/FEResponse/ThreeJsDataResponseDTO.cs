/*
 * Front-end response that carries ThreeJs data under "data" and a request id under "requestId".
 */
using Newtonsoft.Json;
using PredictionDTO.GCFThreeJS;

namespace PredictionDTO.FEResponse
{
    public class ThreeJsDataResponseDTO : FEResponseDTO
    {
        public ThreeJsDataResponseDTO(ThreeJs data, string eventType, string status, string message = "", string requestId = "")
            : base(eventType, status, message)
        {
            Data = data;
            RequestId = requestId;
        }

        /// <summary>
        /// Get-only, so the constructor sets this once and it can't be reassigned afterwards; the
        /// request id is optional.
        /// </summary>
        [JsonProperty("data")]
        public ThreeJs Data { get; }

        [JsonProperty("requestId")]
        public string RequestId { get; }

    }
}
