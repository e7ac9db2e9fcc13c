/*
 * Front-end response that carries a Theme under "theme"; it passes an explicit null as a fourth
 * base-constructor argument.
 */
using Newtonsoft.Json;
using Utilities;

namespace PredictionDTO.FEResponse
{
    public class ThemeResponseDto : FEResponseDTO
    {
        public ThemeResponseDto(Theme theme, string eventType, string status, string message = "") : base(eventType, status, message, null)
        {
            Theme = theme;
        }

        [JsonProperty("theme")]
        public Theme Theme { get; set; }
    }
}
