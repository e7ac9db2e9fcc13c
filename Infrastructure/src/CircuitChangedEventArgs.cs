using System;
using System.Collections.Generic;

namespace Infrastructure
{
    /// <summary>
    /// This class contains arguments for circuit changed event
    /// </summary>
    public class CircuitChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets list of system group array ids.
        /// </summary>
        public List<string> SystemGroupArrayIds { get; set; }
    }
}
