namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines the contract for LoudSpeakerPlusMinus handler
    /// </summary>
    public interface ILoudSpeakerPlusMinusHandler
    {
        /// <summary>
        /// Updates visual states of lousdspeaker +/- of arrays and array FX elements
        /// </summary>
        /// <param name="body">array of systemgrouparrayid serialized strings</param>
        /// <param name="requestId">requestId to be set as UndoRedoActionId</param>
        void UpdateParameters(string body, string requestId);
    }
}
