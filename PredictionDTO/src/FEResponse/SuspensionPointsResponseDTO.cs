/*
 * Front-end response that carries suspension point updates plus an optional partial view update.
 * The partial view update defaults to null when the caller does not pass one.
 */
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;

namespace PredictionDTO.FEResponse
{
    public class SuspensionPointsResponseDTO : FEResponseDTO
    {
        public SuspensionPointsResponseDTO(SuspensionPointsUpdateDTO data, string eventType, string status, string message = "", PartialViewUpdateDTO partialViewUpdate = null) : base(eventType, status, message)
        {
            SuspensionPointsData = data;
            PartialViewUpdateDTO = partialViewUpdate;
        }

        public SuspensionPointsUpdateDTO SuspensionPointsData { get; set; }

        /// <summary>
        /// NullValueHandling.Ignore drops the PartialViewUpdateDTO key from the JSON whenever no
        /// partial update was passed to the constructor.
        /// </summary>
        [JsonProperty("PartialViewUpdateDTO", NullValueHandling = NullValueHandling.Ignore)]
        public PartialViewUpdateDTO PartialViewUpdateDTO { get; set; }

    }
}
