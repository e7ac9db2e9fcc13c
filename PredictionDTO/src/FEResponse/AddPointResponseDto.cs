/*
 * Echoes an add-point request model back to the front end under "addPointRequestModel", alongside
 * the event type, status and optional message held by the response base.
 */
using Newtonsoft.Json;

namespace PredictionDTO.FEResponse;

public class AddPointResponseDto : FEResponseDTO
{
   
    public AddPointResponseDto(RequestsDTO.AddPointRequestModel addPointRequestModel, string eventType, string status, string message = "") : base(eventType, status, message)
    {
        AddPointRequestModel = addPointRequestModel;
    }
    
    [JsonProperty("addPointRequestModel")]
    public RequestsDTO.AddPointRequestModel AddPointRequestModel { get; set; }
}
