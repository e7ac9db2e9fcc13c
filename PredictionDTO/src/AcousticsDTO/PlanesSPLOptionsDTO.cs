using System;

namespace PredictionDTO.AcousticsDTO
{
    /// <summary>
    /// Defines the Planes SPL (Map) Options
    /// </summary>
    public class PlanesSPLOptionsDTO : ICloneable
    {
        /// <summary>
        /// Gets or sets a value indicating whether to include audience area or not
        /// </summary>
        public bool IncludeAudiance { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether to include virtual area or not
        /// </summary>
        public bool IncludeVirtual { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether to include architecture area or not
        /// </summary>
        public bool IncludeArchitecture { get; set; }

        /// <summary>
        /// MemberwiseClone copies the three bools, so the clone is independent.
        /// </summary>
        public object Clone()
        {
            var cloned = (PlanesSPLOptionsDTO)this.MemberwiseClone();
            return cloned;
        }
    }
}
