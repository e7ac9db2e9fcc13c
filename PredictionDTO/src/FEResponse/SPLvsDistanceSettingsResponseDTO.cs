/*
 * Front-end response that carries SPL versus distance settings under the key data. Data is
 * get-only, so its value can be set only through the constructor.
 */
using PredictionDTO.AcousticsDTO;

namespace PredictionDTO.FEResponse
{
    public class SPLvsDistanceSettingsResponseDTO : FEResponseDTO
    {
        public SPLvsDistanceSettingsResponseDTO(SPLvsDistanceSettingsDTO splvsDistanceSettingsDTO, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            Data = splvsDistanceSettingsDTO;
        }

        [JsonProperty("data")]
        public SPLvsDistanceSettingsDTO Data { get; }
    }
}
