/*
 * Front-end response that sends project settings under the key data, even though the C# property
 * is named SettingsData.
 */
using PredictionDTO.Settings;

namespace PredictionDTO.FEResponse
{
    public class SettingsResponseDTO : FEResponseDTO
    {
        public SettingsResponseDTO(ProjectSettingsDTO data, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            SettingsData = data;
        }

        [JsonProperty("data")]
        public ProjectSettingsDTO SettingsData { get; set; }
    }
}
