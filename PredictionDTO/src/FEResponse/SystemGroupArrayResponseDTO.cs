/*
 * Front-end response that carries array data info for a system group, an optional partial view
 * update and an off-axis refresh flag. The update and the flag default through optional
 * constructor parameters to null and false.
 */
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;

namespace PredictionDTO.FEResponse
{
    public class SystemGroupArrayResponseDTO : FEResponseDTO
    {
        public SystemGroupArrayResponseDTO(ArrayDataInfo data, string eventType, string status, string message = "",
            PartialViewUpdateDTO partialViewUpdate = null, bool isRefreshOffAxis = false) : base(eventType, status, message)
        {
            ArraysData = data;
            PartialViewUpdateDTO = partialViewUpdate;
            IsRefreshOffAxis = isRefreshOffAxis;
        }

        public ArrayDataInfo ArraysData { get; set; }

        /// <summary>
        /// This key is left out of the JSON when the value is null, which is the case whenever the
        /// caller passes no partial update.
        /// </summary>
        [JsonProperty("PartialViewUpdateDTO", NullValueHandling = NullValueHandling.Ignore)]
        public PartialViewUpdateDTO PartialViewUpdateDTO { get; set; }

        /// <summary>
        /// The constructor always overwrites this false initializer with its own argument, which
        /// also defaults to false.
        /// </summary>
        [JsonProperty("isRefreshOffAxis")]
        public bool IsRefreshOffAxis { get; set; } = false;
    }
}
