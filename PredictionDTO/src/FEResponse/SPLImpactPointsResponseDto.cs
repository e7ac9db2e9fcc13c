/*
 * Front-end response that carries a list of ImpactPointsACEResponse entries for SPL impact points
 * under the key data, alongside the base event type, status and message.
 */
using PredictionDTO.AcousticsDTO;

namespace PredictionDTO.FEResponse
{
    public class SPLImpactPointsResponseDTO : FEResponseDTO
    {
        public SPLImpactPointsResponseDTO(List<ImpactPointsACEResponse> splImpactPointDTO, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            Data = splImpactPointDTO;
        }

        [JsonProperty("data")]
        public List<ImpactPointsACEResponse> Data { get; set; }
    }
}
