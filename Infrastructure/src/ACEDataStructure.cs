using Newtonsoft.Json;

namespace Infrastructure
{
    /// <summary>
    /// Carries one prediction engine message in either direction. StatusMessage is serialized under
    /// the JSON name "StatusMsg", so renaming that attribute changes the wire format.
    /// </summary>
    public class ACEDataStructure
    {
        #region Properties

        /// <summary>
        /// This property stored the data of ACE response or ACE request.
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        /// This property stored the unique request id.
        /// </summary>
        public string RequestID { get; set; }

        /// <summary>
        /// This property stored the operation type.
        /// </summary>
        public string OperationType { get; set; }

        /// <summary>
        /// This property stored the ACE response status message.
        /// </summary>
        [JsonProperty("StatusMsg")]
        public string StatusMessage { get; set; }

        /// <summary>
        /// This property stored the ACE response status.
        /// </summary>
        public AceStatus Status { get; set; }

        /// <summary>
        /// Plane ids of the request (keys) and the ids they were sent under.
        /// </summary>
        public Dictionary<string, string> TempPlaneIdsMapping { get; set; } = new();
        #endregion
    }
}
