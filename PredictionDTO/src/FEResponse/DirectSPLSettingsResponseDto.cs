/*
 * Front-end response that carries SPL settings under the key data. Data is get-only, so the
 * constructor is the only place it can be set.
 */
using PredictionDTO.AcousticsDTO;

namespace PredictionDTO.FEResponse
{
    public class DirectSPLSettingsResponseDTO : FEResponseDTO
    {
        public DirectSPLSettingsResponseDTO(SPLSettingsDTO directSPLPropertiesDTO, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            Data = directSPLPropertiesDTO;
        }

        [JsonProperty("data")]
        public SPLSettingsDTO Data { get; }
    }
}
