using System;
using System.Collections.Generic;

namespace Infrastructure
{
    /// <summary>
    /// This class contains arguments for delay changed event
    /// </summary>
    public class DelayEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets list of system group array ids.
        /// </summary>
        public List<string> SystemGroupArrayIds { get; set; }

        /// <summary>
        /// Gets or sets Delay.
        /// </summary>
        public Double Delay { get; set; }
    }
}
