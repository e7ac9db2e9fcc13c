using System;

namespace Infrastructure
{
    /// <summary>
    /// Event payload for a prediction engine response. It holds the same five fields as
    /// ACEDataStructure, but they are set through the constructor.
    /// </summary>
    public class ACEResponseEventArgs : EventArgs
    {
        #region Constructor

        /// <summary>
        /// This is a parameterized constructor to stored the ACE status,status message,stored the GCF and ,request if and operation type.
        /// </summary>
        public ACEResponseEventArgs(string gcf, AceStatus status, string statusMessage, string requestId, string operationType)
        {
            // Note the argument order: the first parameter, gcf, ends up in Data, while status and
            // message come before the request id and operation type.
            Status = status;
            StatusMessage = statusMessage;
            Data = gcf;
            RequestID = requestId;
            OperationType = operationType;
        }
        #endregion

        #region Properties

        /// <summary>
        /// This property stored the ACE status.
        /// </summary>
        public AceStatus Status { get; set; }
        /// <summary>
        /// This property stored the ACE status message.
        /// </summary>
        public string StatusMessage { get; set; }
        /// <summary>
        /// This property stored the GCF.
        /// </summary>
        public string Data { get; set; }
        /// <summary>
        /// This property stored the request id of request message.
        /// </summary>
        public string RequestID { get; set; }

        /// <summary>
        /// This property stored the operation type of request message.
        /// </summary>
        public string OperationType { get; set; }
        #endregion

    }
}
