/*
 * Front-end response that lists ray ids. RayIds has no JsonProperty attribute, so its JSON name is
 * not fixed here.
 */
namespace PredictionDTO.FEResponse
{
    public class RaysHighlightResponseDTO : FEResponseDTO
    {
        public RaysHighlightResponseDTO(List<string> ids, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            RayIds = ids;
        }

        public List<string> RayIds { get; set; }
    }
}
