using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Utilities;

namespace PredictionDTO.SpecialObject
{
    /// <summary>
    /// An edge of a special object, given by the point ids and plane ids it connects. Type is a
    /// plain int, and its meanings are not defined here.
    /// </summary>
    public class SOCEdges : ICloneable
    {
        /// <summary>
        /// Gets or sets Id.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets Points.
        /// </summary>
        [JsonProperty("points")]
        public List<string> Points { get; set; } = new List<string>();

        /// <summary>
        /// Gets or sets Planes.
        /// </summary>
        [JsonProperty("planes")]
        public List<string> Planes { get; set; } = new List<string>();

        /// <summary>
        /// Gets or sets Type.
        /// </summary>
        [JsonProperty("type")]
        public int Type { get; set; }

        /// <summary>
        /// Clone.
        /// </summary>
        /// <returns>Returns clone.</returns>
        public object Clone()
        {
            // Id and Type are immutable values, so copying them directly is enough.
            var clonedSocEdges = new SOCEdges
            {
                Id = this.Id,
                Type = this.Type
            };

            // Builds new lists so that the clone's point and plane ids can change without altering
            // the source edge. A null source list throws.
            foreach (var point in this.Points)
            {
                clonedSocEdges.Points.Add(point);
            }

            foreach (var planeId in this.Planes)
            {
                clonedSocEdges.Planes.Add(planeId);
            }

            return clonedSocEdges;
        }
    }
}
