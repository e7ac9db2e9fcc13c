/*
 * Sends limit indication properties to the front end under "data", as a dictionary from string
 * keys to property lists. Event type, status and the optional message go to the response base.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using PredictionDTO.ArrayTemplate;

namespace PredictionDTO.FEResponse;
public class CabinetLimitIndicationResponseDTO: FEResponseDTO
{
    public CabinetLimitIndicationResponseDTO(Dictionary<string,List<LimitIndicationPropertyDTO>> data, string eventType, string status, string message = "") 
        : base(eventType, status, message)
    {
        Data = data;
    }
    [JsonProperty("data")]
    public Dictionary<string,List<LimitIndicationPropertyDTO>> Data { get; set; }
}
