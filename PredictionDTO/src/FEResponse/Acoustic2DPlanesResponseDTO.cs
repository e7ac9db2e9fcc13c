/*
 * Sends acoustic 2D plane data to the front end, passing event type, status and message (empty by
 * default) to the response base and serializing the payload as "data".
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using PredictionDTO.AcousticsDTO;

namespace PredictionDTO.FEResponse;

public class Acoustic2DPlanesResponseDTO : FEResponseDTO
{
    public Acoustic2DPlanesResponseDTO(Acoustic2DPlanesToFE acoustic2DPlanes, string eventType, string status, string message = "") : base(eventType, status, message)
    {
        Data = acoustic2DPlanes;
    }

    [JsonProperty("data")]
    public Acoustic2DPlanesToFE Data { get; set; }
}
