/*
 * Sends a single clearSPL flag to the front end together with the event type, status and optional
 * message.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace PredictionDTO.FEResponse;

public class ClearSPLResponseDTO:FEResponseDTO
{

    public ClearSPLResponseDTO(bool clearSPL, string eventType, string status, string message = "") : base(eventType, status, message)
    {
        ClearSPL = clearSPL;
    }
    
    [JsonProperty("clearSPL")]
    public bool ClearSPL { get; set; }
}
