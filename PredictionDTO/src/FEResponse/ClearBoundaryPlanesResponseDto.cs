/*
 * Lists system group array ids for a clear-boundary-planes response under "data". Because the
 * property is an IEnumerable, a deferred query runs only when the response is serialized.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace PredictionDTO.FEResponse;

public class ClearBoundaryPlanesResponseDto : FEResponseDTO
{
    public ClearBoundaryPlanesResponseDto(IEnumerable<string> systemGroupArrayIds, string eventType, string status,
        string message = "") : base(eventType, status, message)
    {
        SystemGroupArrayIds = systemGroupArrayIds;
    }

    [JsonProperty("data")]
    public IEnumerable<string> SystemGroupArrayIds { get; set; }
}
