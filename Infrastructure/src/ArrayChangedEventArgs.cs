using System.Collections.Generic;

namespace Infrastructure
{
    /// <summary>
    /// Lists the arrays affected by a change. The collection is not initialized, so it may be null.
    /// </summary>
    public class ArrayChangedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Gets or sets list of system group array ids.
        /// </summary>
        public IEnumerable<string> SystemGroupArrayIds { get; set; }
    }
}
