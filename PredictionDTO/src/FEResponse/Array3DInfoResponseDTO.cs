/*
 * Returns array data info to the front end under "arrayInfo", with event type, status and optional
 * message passed to the response base.
 */
using Newtonsoft.Json;
using PredictionDTO.ArrayTemplate;

namespace PredictionDTO.FEResponse;

public class Array3DInfoResponseDTO : FEResponseDTO
{
    public Array3DInfoResponseDTO(ArrayDataInfo arrayInfo, string eventType, string status, string message = "") :
        base(eventType, status, message)
    {
        ArrayInfo = arrayInfo;
    }

    [JsonProperty("arrayInfo")]
    public ArrayDataInfo ArrayInfo { get; set; }
}
