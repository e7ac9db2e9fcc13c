using System;
using System.Collections.Generic;

namespace Infrastructure
{
    /// <summary>
    /// Assets whose properties changed, and the request that changed them.
    /// </summary>
    public class PropertiesEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the asset ids
        /// </summary>
        public List<string> AssetIds { get; set; }

        /// <summary>
        /// Gets or sets the request id
        /// </summary>
        public string RequestId { get; set; }
    }
}
