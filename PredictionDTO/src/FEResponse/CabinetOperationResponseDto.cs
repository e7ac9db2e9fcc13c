/*
 * Returns the results of cabinet operations as a list under "data", with event type, status and
 * optional message handed to the shared response base.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using PredictionDTO.AcousticsDTO;

namespace PredictionDTO.FEResponse;

public class CabinetOperationResponseDto : FEResponseDTO
{
    public CabinetOperationResponseDto(List<CabinetOperationsResponse> cabinetOperationsResponse, string eventType, string status, string message = "")
        : base(eventType, status, message)
    {
        Data = cabinetOperationsResponse;
    }

    [JsonProperty("data")]
    public List<CabinetOperationsResponse> Data { get; set; }
}
