/*
 * Wraps acoustics data for the front end under the JSON key "acousticsData". The property has no
 * setter, so the payload is fixed once the constructor runs.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using PredictionDTO.UndoRedoDTO;

namespace PredictionDTO.FEResponse;

public class AcousticsDataResponseDTO : FEResponseDTO
{
    public AcousticsDataResponseDTO(AcousticsData acousticsData, string eventType, string status,
        string message = "") : base(eventType, status, message)
    {
        Data = acousticsData;
    }

    [JsonProperty("acousticsData")]
    public AcousticsData Data { get; }
}
