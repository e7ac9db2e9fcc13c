/*
 * Describes visualization systems, each an id with a list of units, for front-end responses. Units
 * compare equal by Id alone, so Distinct or a HashSet over a system's units collapses entries that
 * share an Id, whatever their Type. A request type carries a single array id. The response DTO
 * wraps a list of systems and hands the event type, status and message to FEResponseDTO.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using PredictionDTO.FEResponse;
using Newtonsoft.Json.Linq;

namespace PredictionDTO.ArrayTemplate
{
    public class ArrayVisualizationSystem
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("units")]
        public List<ArrayVisualizationUnit> Units { get; set; } = new List<ArrayVisualizationUnit>();
    }

    public class ArrayVisualizationUnit
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// Type is ignored, so units with Id "a" and types "x" and "y" count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is ArrayVisualizationUnit unit && unit.Id == Id;
        }

        /// <summary>
        /// Hashes Id alone, matching Equals; a null Id throws here, so Id must be set before a unit
        /// is used as a set member or dictionary key.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }

    public class CurrentArrayInfoRequest
    {
        public string ArrayId { get; set; }
    }

    public class ArrayVisualizationSystemsResponseDTO : FEResponseDTO
    {
        /// <summary>
        /// Event type, status and optional message go to the FEResponseDTO base, and the list is
        /// stored as given.
        /// </summary>
        public ArrayVisualizationSystemsResponseDTO(List<ArrayVisualizationSystem> data, string eventType, string status, string message = "")
            : base(eventType, status, message)
        {
            Data = data;
        }

        [JsonProperty("data")]
        public List<ArrayVisualizationSystem> Data { get; set; }
    }
}
