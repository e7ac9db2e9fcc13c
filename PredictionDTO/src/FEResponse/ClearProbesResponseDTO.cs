/*
 * Reports the ids of deleted probes to the front end under "probeIdsDeleted", with event type,
 * status and optional message kept on the response base.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace PredictionDTO.FEResponse;

public class ClearProbesResponseDTO : FEResponseDTO
{
    public ClearProbesResponseDTO(List<string> probeIdsDeleted, string eventType, string status, string message = "")
        : base(eventType, status,
            message)
    {
        ProbeIdsDeleted = probeIdsDeleted;
    }

    [JsonProperty("probeIdsDeleted")] public List<string> ProbeIdsDeleted { get; set; }
}
