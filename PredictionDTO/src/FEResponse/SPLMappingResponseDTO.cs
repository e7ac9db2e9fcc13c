/*
 * Front-end response that wraps an SPLMappingDTO under the key splMappingDTO, together with the
 * event type, status and message held by the base.
 */
using PredictionDTO.AcousticsDTO;

namespace PredictionDTO.FEResponse
{
    public class SPLMappingResponseDTO : FEResponseDTO
    {
        public SPLMappingResponseDTO(SPLMappingDTO splMappingDTO, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            SPLMappingDTO = splMappingDTO;
        }

        [JsonProperty("splMappingDTO")] public SPLMappingDTO SPLMappingDTO { get; set; }
    }
}
