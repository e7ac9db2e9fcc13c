using PredictionDTO.AcousticsDTO;
using Utilities;

namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Define the contract for handling Direct SPL
    /// </summary>
    public interface IDirectSPLHandler
    {
        /// <summary>
        /// Gets the projection surface options settings
        /// </summary>
        PlanesSPLOptionsDTO GetMapPlanesRequest();

        /// <summary>
        /// Sets the map planes request
        /// </summary>
        void SetMapPlanesRequest(string body);

        /// <summary>
        /// Sets directSPL settings.
        /// </summary>
        /// <param name="content">DirectSPL Settings Object</param>
        void SetDirectSPLSettingsRequest(string content);

        /// <summary>
        /// Triggers directSPL calcuation
        /// </summary>
        void TriggerDirectSPL(DirectSPLTrigger directSPLTrigger, string undoRedoActionName, bool isPanelSetting = false);

        /// <summary>
        /// Returns if directspl has to autorecalculate
        /// </summary>
        bool GetAutoCalculateForDirectSPL();

        /// <summary>
        /// Returns if delayspread has to autorecalculate
        /// </summary>
        bool GetAutoCalculateForDelaySpread();

        /// <summary>
        /// Cancels a pending directSPL operation of the given trigger, or of any trigger when none is given
        /// </summary>
        void CancelDirectSPLRequest(DirectSPLTrigger? directSPLTrigger = null);

        /// <summary>
        /// Sets delay spread settings.
        /// </summary>
        /// <param name="content">Delay spread Settings Object</param>
        void SetDelaySpradSettingsRequest(string content);

        /// <summary>
        /// Clears the existing MELDAVEL direct SPL overlay.
        /// </summary>
        void ClearDirectSpl();

        /// <summary>
        /// Clears the delay spread.
        /// </summary>
        void ClearDelaySpread();

        /// <summary>
        /// Returns if Meldavel2dMapping has to autorecalculate
        /// </summary>
        bool GetAutoCalculateForMeldavel2dMapping();

        /// <summary>
        /// Both SignalR sends take the trigger so the front end can tell which overlay the message
        /// concerns.
        /// </summary>
        void SendClearDirectSplSignalR(DirectSPLTrigger directSPLTrigger);

        void SendInitiateSplSignalR(DirectSPLTrigger directSPLTrigger);
    }
}
