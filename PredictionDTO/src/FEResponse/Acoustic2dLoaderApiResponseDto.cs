/*
 * Sends a 2D acoustic loader payload to the front end. Event type, status and the optional message
 * go to the response base, and the payload is serialized as "data".
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using PredictionDTO.AcousticsDTO;

namespace PredictionDTO.FEResponse;

public class Acoustic2dLoaderApiResponseDto : FEResponseDTO
{
    public Acoustic2dLoaderApiResponseDto(Acoustic2dLoaderApi acoustic2DLoaderApi, string eventType, string status, string message = "") : base(eventType, status, message)
    {
        Data = acoustic2DLoaderApi;
    }

    [JsonProperty("data")]
    public Acoustic2dLoaderApi Data { get; set; }
}
