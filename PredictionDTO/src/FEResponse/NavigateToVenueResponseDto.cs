/*
 * Front-end response that names what triggered navigation to the venue. The value is sent under
 * navigationTrigger beside the base fields.
 */
namespace PredictionDTO.FEResponse
{
    public class NavigateToVenueResponseDTO : FEResponseDTO
    {
        public NavigateToVenueResponseDTO(string navigationTrigger, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            NavigationTrigger = navigationTrigger;
        }

        [JsonProperty("navigationTrigger")]
        public string NavigationTrigger { get; set; }
    }
}
