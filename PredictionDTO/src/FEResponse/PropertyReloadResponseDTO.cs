/*
 * Front-end response that carries a sequence of ids under ids. It keeps whatever IEnumerable is
 * passed in, as the same reference, without copying it.
 */
namespace PredictionDTO.FEResponse
{
    public class PropertyReloadResponseDTO : FEResponseDTO
    {
        public PropertyReloadResponseDTO(IEnumerable<string> ids, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            Ids = ids;
        }
        [JsonProperty("ids")]
        public IEnumerable<string> Ids { get; set; }
    }
}
