/*
 * Sends boundary planes to the front end under "boundaryPlanes".
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using PredictionDTO.Ucf;

namespace PredictionDTO.FEResponse;

public class BoundaryPlanesResponseDTO : FEResponseDTO
{
    public BoundaryPlanesResponseDTO(List<BoundaryPlaneDTO> data, string eventType, string status, string message = "") 
        : base(eventType, status, message)
    {
        BoundaryPlanes = data;
    }
    /// <summary>
    /// The constructor overwrites the empty-list initializer, so passing null leaves the property
    /// null.
    /// </summary>
    [JsonProperty("boundaryPlanes")]
    public List<BoundaryPlaneDTO> BoundaryPlanes { get; set; } = new List<BoundaryPlaneDTO>();
}
