using Newtonsoft.Json;
using PredictionDTO.SpecialObject;
using System.Collections.Generic;

namespace PredictionDTO.RequestsDTO
{
    /// <summary>
    /// Points to add to the special object identified by SOId, with each point given as a 2D
    /// profile entry. The list starts empty rather than null.
    /// </summary>
    public class AddPointRequestModel
    {
        /// <summary>
        /// Gets or sets soId.
        /// </summary>
        [JsonProperty("soId")]
        public string SOId { get; set; }

        /// <summary>
        /// Gets or sets specialObject2DData.
        /// </summary>
        [JsonProperty("specialObject2DData")]
        public List<SpecialObject2DData> SpecialObject2DData { get; set; } = new List<SpecialObject2DData>();
    }
}
