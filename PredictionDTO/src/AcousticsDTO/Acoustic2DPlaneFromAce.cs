/*
 * Holds one 2D plane as read from JSON: an id, an audience flag, two points each given in both
 * rZphi and xyz form, and vectors in both frames.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PredictionDTO.AcousticsDTO
{
    public class Acoustic2DPlaneFromAce
    {
        [JsonProperty("Vec_rZ")]
        public List<double> VectorRZ { get; set; }

        [JsonProperty("Vec_xyz")]
        public List<double> VectorXYZ { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// IsAudience is an int, not a bool, so the JSON value is read as a number.
        /// </summary>
        [JsonProperty("isAudience")]
        public int IsAudience { get; set; }

        [JsonProperty("p1_rZphi")]
        public List<double> P1RZiPhi { get; set; }

        [JsonProperty("p1_xyz")]
        public List<double> P1XYZ { get; set; }

        [JsonProperty("p2_rZphi")]
        public List<double> P2RZiPhi { get; set; }

        [JsonProperty("p2_xyz")]
        public List<double> P2XYZ { get; set; }
    }
}
