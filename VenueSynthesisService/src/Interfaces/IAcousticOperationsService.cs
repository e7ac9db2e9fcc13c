using PredictionDTO.FEResponse;
using PredictionDTO.Property;
using System.Collections.Generic;
using static Utilities.StatusCheck;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// IAcousticOperationsService
    /// </summary>
    public interface IAcousticOperationsService
    {
        /// <summary>
        /// Copies the array positions
        /// </summary>
        /// <param name="loudspeakerId"></param>
        /// <returns></returns>
        PasteArrayPositionsStateDTO CopyArrayPositions(string loudspeakerId);
        /// <summary>
        /// Copies the group positions
        /// </summary>
        /// <param name="systemGroupId"></param>
        /// <returns></returns>
        PasteGroupPositionsStateDTO CopyGroupPositions(string systemGroupId);
        /// <summary>
        /// Pastes the array positions
        /// </summary>
        /// <param name="loudspeakerId"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        List<string> PasteArrayPositions(string loudspeakerId, out LoudSpeakerPropertyUpdateOutParam param);
        /// <summary>
        /// Pastes the group positions
        /// </summary>
        /// <param name="systemGroupId"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        void PasteGroupPositions(string systemGroupId, out LoudSpeakerPropertyUpdateOutParam param);
        /// <summary>
        /// Resets the cabinet angles
        /// </summary>
        /// <param name="loudspeakerId"></param>
        /// <param name="linkedLoudspeakerIds"></param>
        /// <returns></returns>
        Status ResetCabinetAngles(string loudspeakerId, out List<string> linkedLoudspeakerIds);
        /// <summary>
        /// Pastes cabinet angles with can paste check
        /// </summary>
        /// <param name="loudspeakerId"></param>
        /// <param name="linkedLoudspeakerIds"></param>
        /// <param name="canPaste"></param>
        /// <returns></returns>
        Status PasteCabinetAngles(string loudspeakerId, out List<string> linkedLoudspeakerIds, out bool canPaste);
        /// <summary>
        /// Copies the cabinet angles
        /// </summary>
        /// <param name="loudspeakerId"></param>
        PasteCabinetAnglesStateDTO CopyCabinetAngles(string loudspeakerId);
        /// <summary>
        /// Deletes the group and arrays
        /// </summary>
        /// <param name="systemGroupIds"></param>
        /// <param name="systemGroupArrayIds"></param>
        /// <returns></returns>
        List<string> DeleteSystemGroupAndArraysTransaction(List<string> systemGroupIds, List<string> systemGroupArrayIds);
        /// <summary>
        /// Empty the clipboard
        /// </summary>
        void ClearClipboard();

        /// <summary>
        /// Disabled Paste Array Positions State
        /// </summary>
        /// <returns></returns>
        PasteArrayPositionsStateDTO DisabledPasteArrayPositionsState();

        /// <summary>
        /// Disabled Paste Group Positions State
        /// </summary>
        /// <returns></returns>
        PasteGroupPositionsStateDTO DisabledPasteGroupPositionsState();

        /// <summary>
        /// Disabled Paste Cabinet Angles State
        /// </summary>
        /// <returns></returns>
        PasteCabinetAnglesStateDTO DisabledPasteCabinetAnglesState();
    }
}
