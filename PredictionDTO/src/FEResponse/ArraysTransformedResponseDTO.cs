/*
 * Returns a transformed system group to the front end under "systemGroup". Event type, status and
 * the optional message go to the response base.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using PredictionDTO.ArrayTemplate;

namespace PredictionDTO.FEResponse;

public class ArraysTransformedResponseDTO : FEResponseDTO
{
    public ArraysTransformedResponseDTO(SystemGroupDTO systemGroup, string eventType, string status, string message = "") : base(eventType, status, message)
    {
        SystemGroup = systemGroup;
    }
    
    [JsonProperty("systemGroup")]
    public SystemGroupDTO SystemGroup { get; set; }
}
