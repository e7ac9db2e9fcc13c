using System;

namespace Infrastructure
{
    /// <summary>
    /// This class contains parameters to be triggered with event
    /// </summary>
    public class ProcessInfoEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the instance of the class for a given node
        /// </summary>
        /// <param name="processId">the process id</param>
        /// <param name="processName">the process name</param>
        /// <param name="defaultPort">the default port</param>
        public ProcessInfoEventArgs(Int32 processId, String processName, int defaultPort)
        {
            // All three values are fixed at construction because the properties have no setters.
            ProcessId = processId;
            ProcessName = processName;
            DefaultPort = defaultPort;
        }

        /// <summary>
        /// Gets process Id from the database
        /// </summary>

        public int ProcessId { get; }

        /// <summary>
        /// Gets process name from the database
        /// </summary>
        public string ProcessName { get; }

        /// <summary>
        /// Gets port number from the database
        /// </summary>
        public int DefaultPort { get; }
    }
}
