using System.Collections.Generic;

namespace Infrastructure
{
    /// <summary>
    /// The SPL panel and arrays whose limit indication should be refreshed.
    /// </summary>
    public class LimitIndicationEventArgs : System.EventArgs
    {
        /// <summary>
        /// Gets or sets the value of active spl panel
        /// </summary>
        public string ActiveSplPanel { get; set; }
        /// <summary>
        /// Gets or sets the list of system group array ids
        /// </summary>
        public IEnumerable<string> SystemGroupArrayIds { get; set; }
    }
}
