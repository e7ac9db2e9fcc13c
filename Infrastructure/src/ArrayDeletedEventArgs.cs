using System;
using System.Collections.Generic;

namespace Infrastructure
{
    public class ArrayDeletedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets value of ArrayIds
        /// </summary>
        public List<string> ArrayIds { get; set; }

        /// <summary>
        /// Wraps the caller's list directly, so changes to that list after construction show up
        /// here.
        /// </summary>
        public ArrayDeletedEventArgs(List<string> arrayIds) => ArrayIds = arrayIds;
        public ArrayDeletedEventArgs(string arrayId) => ArrayIds = new List<string> { arrayId };
        /// <summary>
        /// Leaves ArrayIds null.
        /// </summary>
        public ArrayDeletedEventArgs()
        {
        }
    }
    /// <summary>
    /// Event payload that carries the new error count.
    /// </summary>
    public class ErrorCountChangedEventArgs : EventArgs

    {

        public ErrorCountChangedEventArgs(int count) => ErrorCount = count;

        /// <summary>
        /// Get or set value of Error count
        /// </summary>
        public int ErrorCount{ get; set; }

    }
}
