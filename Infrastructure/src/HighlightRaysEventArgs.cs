using System;

namespace Infrastructure
{
    /// <summary>
    /// Identifies the circuit and array whose rays should be highlighted.
    /// </summary>
    public class HighlightRaysEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets value of Circuit Name
        /// </summary>
        public string CircuitName { get; set; }

       /// <summary>
       ///Gets or sets value of Array Id 
       /// </summary>
       public string ArrayId { get; set; }
    }
}
