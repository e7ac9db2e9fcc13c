/*
 * Front-end response that wraps a properties string and a request id in PropertiesWithRequest,
 * handing event type, status and message to FEResponseDTO. With no JsonProperty here, the keys use
 * the C# names.
 */
using Newtonsoft.Json;

namespace PredictionDTO.FEResponse
{
    public class PropertiesDTO : FEResponseDTO
    {
        public PropertiesDTO(PropertiesWithRequest properties, string eventType, string status, string message = "")
            : base(eventType, status, message)
        {
            PropertiesWithRequest = properties;
        }

        public PropertiesWithRequest PropertiesWithRequest { get; set; }
    }

    public class PropertiesWithRequest
    {
        public string Properties { get; set; }
        public string RequestId { get; set; }
    }
}
