/*
 * Front-end response that carries view points under "viewPoints". A ViewPointInfo pairs a
 * loudspeaker group id with a ViewPointModel holding the front and top view point lists.
 */
using Newtonsoft.Json;
using PredictionDTO.Meldavel;

namespace PredictionDTO.FEResponse
{
    public class ViewPointsResponseDTO : FEResponseDTO
    {
        public ViewPointsResponseDTO(ViewPointInfo viewPoints, string eventType, string status, string message = "")
            : base(eventType, status, message)
        {
            ViewPoints = viewPoints;
        }

        [JsonProperty("viewPoints")]
        public ViewPointInfo ViewPoints { get; set; }
    }

    public class ViewPointInfo
    {
        public string LoudspeakerGroupId{ get; set; }
        public ViewPointModel ViewPoints { get; set; }
    }
}
