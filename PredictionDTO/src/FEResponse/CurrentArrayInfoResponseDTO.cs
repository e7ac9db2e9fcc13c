/*
 * Sends current array info to the front end under "data", with event type, status and optional
 * message stored by the response base.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.UndoRedoDTO;

namespace PredictionDTO.FEResponse;

public class CurrentArrayInfoResponseDTO : FEResponseDTO
{
    public CurrentArrayInfoResponseDTO(CurrentArrayInfoDTO circuitInfoDTO, string eventType, string status, string message = "") : base(eventType, status, message)
    {
        Data = circuitInfoDTO;
    }

    [JsonProperty("data")]
    public CurrentArrayInfoDTO Data { get; set; }
}
