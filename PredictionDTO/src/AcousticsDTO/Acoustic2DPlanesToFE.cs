/*
 * Extends the 2D plane response with a request id, cabinet angle data keyed by string, and 2D
 * data. One object therefore serialises the inherited plane and impact lists together with these
 * extra fields.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PredictionDTO.AcousticsDTO
{
    public class Acoustic2DPlanesToFE : Acoustic2DAceResponse
    {
        [JsonProperty(PropertyName = "requestId")]
        public string PropertyRequestId { get; set; }

        [JsonProperty(PropertyName = "cabinetAngles")]
        public Dictionary<string, CabinetAngles> CabinetAngles { get; set; }
        
        [JsonProperty(PropertyName = "acoustic2DData")]
        public Acoustic2DData Acoustic2DData { get; set; }
    }
    public class CabinetAngles
    {
        [JsonProperty(PropertyName = "propertyName")]
        public string PropertyName { get; set; }
        
        [JsonProperty(PropertyName = "minAngle")]
        public double MinAngle { get; set; }
        
        [JsonProperty(PropertyName = "maxAngle")]
        public double MaxAngle { get; set; }
        
        /// <summary>
        /// Angles holds the discrete angles written under possibleAngles, alongside the MinAngle
        /// and MaxAngle values.
        /// </summary>
        [JsonProperty(PropertyName = "possibleAngles")]
        public IList<double> Angles { get; set; }
    }
}
