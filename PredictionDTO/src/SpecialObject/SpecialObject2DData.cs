using Newtonsoft.Json;
using System;
using Utilities;

namespace PredictionDTO.SpecialObject
{
    /// <summary>
    /// SpecialObject2DData.
    /// </summary>
    public class SpecialObject2DData : ICloneable
    {
        /// <summary>
        /// Gets or sets Id.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets Name.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets Depth.
        /// </summary>
        [JsonProperty("depth")]
        public double? Depth { get; set; }

        /// <summary>
        /// Gets or sets Height.
        /// </summary>
        [JsonProperty("height")]
        public double? Height { get; set; }

        /// <summary>
        /// Gets or sets Distance.
        /// </summary>
        [JsonProperty("distance")]
        public double? Distance { get; set; }

        /// <summary>
        /// Gets or sets Angle.
        /// </summary>
        [JsonProperty("angle")]
        public double? Angle { get; set; }

        /// <summary>
        /// Clone.
        /// </summary>
        /// <returns>Returns clone.</returns>
        public object Clone()
        {
            // Every field is a string or a nullable double, so this member-wise copy is a full
            // deep copy. A null Depth, Height, Distance or Angle stays null in the clone.
            var clonedSoc = new SpecialObject2DData
            {
                Id = this.Id,
                Name = this.Name,
                Depth = this.Depth,
                Height = this.Height,
                Distance = this.Distance,
                Angle = this.Angle
            };

            return clonedSoc;
        }

    }
}
