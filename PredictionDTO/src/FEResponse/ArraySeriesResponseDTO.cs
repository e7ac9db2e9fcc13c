using System.Text.Json.Serialization;
using Newtonsoft.Json;
using PredictionDTO.AcousticsDTO;

namespace PredictionDTO.FEResponse;

/// <summary>
/// Front-end response that carries the array series under "data".
/// </summary>
public class ArraySeriesResponseDTO : FEResponseDTO
{
    public ArraySeriesResponseDTO(ArraySeriesDTO arraySeriesDTO, string eventType, string status,
        string message = "") : base(eventType, status, message)
    {
        Data = arraySeriesDTO;
    }

    [JsonProperty("data")] 
    public ArraySeriesDTO Data { get; set; }
}

/// <summary>
/// The product library file: the array ids of each series, passed to the front end as read.
/// </summary>
public class ArraySeriesDTO : Dictionary<string, List<string>>
{
}
