/*
 * Front-end response that carries an AcousticHideShowResponse for showing rays under the key data.
 * Data is get-only and is set only by the constructor.
 */
using PredictionDTO.AcousticsDTO;

namespace PredictionDTO.FEResponse
{
    public class ShowRaysResponseDTO : FEResponseDTO
    {
        public ShowRaysResponseDTO(AcousticHideShowResponse showRaysResponse, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            Data = showRaysResponse;
        }

        [JsonProperty("data")] public AcousticHideShowResponse Data { get; }
    }
}
