using System;

namespace Infrastructure
{
    /// <summary>
    /// Progress value for a file save.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Progress bar value.
        /// </summary>
        public int Progress { get; set; }
    }
}
