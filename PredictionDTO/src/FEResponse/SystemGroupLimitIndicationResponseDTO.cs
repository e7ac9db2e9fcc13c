/*
 * Front-end response that carries a SystemGroupLimitIndicationDTO under the key data, alongside
 * the event type, status and message stored by the FEResponseDTO base.
 */
using PredictionDTO.AcousticsDTO;

namespace PredictionDTO.FEResponse
{
    public class SystemGroupLimitIndicationResponseDTO : FEResponseDTO
    {
        public SystemGroupLimitIndicationResponseDTO(SystemGroupLimitIndicationDTO systemGroupLimitIndicationDTO, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            Data = systemGroupLimitIndicationDTO;
        }

        [JsonProperty("data")]
        public SystemGroupLimitIndicationDTO Data { get; set; }
    }
}
