namespace Infrastructure
{
/// <summary>
/// Status codes from the prediction engine. The values are explicit and 2 is unused. Keep the
/// numbers fixed because they are sent over the wire.
/// </summary>
public enum AceStatus
    {
        /// <summary>
        /// Gets the value of failure prediction engine operation.
        /// </summary>
        #pragma warning disable
        FAILURE = -1,

        /// <summary>
        /// Gets the value of success prediction engine operation.
        /// </summary>
        SUCCESS = 0,

        /// <summary>
        /// Gets the value of degenarate prediction engine operation.
        /// </summary>
        DEGENARATE = 1,
        /// <summary>
        /// Gets the value of success prediction engine operation in version 013.
        /// </summary>
        ACE_IS_READY_WITH_PUBSUB = 3,

        /// <summary>
        /// Gets the value of cancel the prediction engine operation.
        /// </summary>
        CANCEL = 4,

        /// <summary>
        /// Gets the value of a result with some planes left out; the status message lists them after ';'.
        /// </summary>
        PARTIAL_SUCCESS = 5,

        /// <summary>
        /// Gets the value of a process error; the status message lists the failed plane ids after ';'.
        /// </summary>
        PROCESS_ERROR = 6,

        /// <summary>
        /// Gets the value of nothing left to report.
        /// </summary>
        IDLE = 7
    }
}
