/*
 * Front-end response that carries an SPLSettings object under the key splSettings, with event
 * type, status and message held by the base class.
 */
using PredictionDTO.AcousticsDTO;

namespace PredictionDTO.FEResponse
{
    public class SplSettingsResponseDto : FEResponseDTO
    {
        public SplSettingsResponseDto(SPLSettings splSettings, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            SplSettings = splSettings;
        }

        [JsonProperty("splSettings")]
        public SPLSettings SplSettings { get; set; }
    }
}
