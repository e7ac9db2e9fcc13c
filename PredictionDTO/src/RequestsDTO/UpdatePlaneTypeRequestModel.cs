/*
 * Sets an integer type on a plane and edge, and updates a system group array's suspension points.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PredictionDTO.RequestsDTO
{
    public class UpdatePlaneTypeRequestModel
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("edgeId")]
        public string EdgeId { get; set; }

        [JsonProperty("type")]
        public int Type { get; set; }
    }



    public class UpdateSuspensionPointsRequestModel
    {
        public string SystemGroupArrayId { get; set; }
        /// <summary>
        /// Entries are nullable ints, so a point can be sent as null; the list starts empty, not
        /// null.
        /// </summary>
        public List<int?> SuspensionPoints { get; set; } = new List<int?>();
    }
}
