using PredictionDTO.FEResponse;
using PredictionDTO.GCFThreeJS;
using System.Collections.Concurrent;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// Interface for operations service (Cut copy paste and delete)
    /// </summary>
    public interface IOperationsService
    {
        /// <summary>
        /// Cut and copy return a paste state, so the front end can enable pasting right away.
        /// </summary>
        PasteStateDTO CutRequest(List<string> planeIds, List<string> blockIds);
        PasteStateDTO CopyRequest(List<string> planeIds, List<string> blockIds);
        
        /// <summary>
        /// Pastes common clipboard content here
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        ThreeJs PasteHereTransaction(string groupId);
        
        /// <summary>
        /// Get data from clipboard
        /// </summary>
        /// <param name="oldRealvsNewTempObjectIds"></param>
        /// <returns></returns>
        ThreeJs GetDataFromClipboard(out ConcurrentDictionary<string, string> oldRealvsNewTempObjectIds);

        PredictionDTO.GCFThreeJS.ThreeJs GetDataFromClipboardForPaste();
        
        /// <summary>
        /// Clear clipboard
        /// </summary>
        void ClearClipboard();

        /// <summary>
        /// The two paste state getters report whole objects and points on their own, so each needs
        /// its own check.
        /// </summary>
        PasteStateDTO GetPasteStateDisabled();
        PasteStateDTO GetPastePointsStateDisabled();

        /// <summary>
        /// Paste blocks
        /// </summary>
        /// <param name="blocks"></param>
        /// <returns></returns>
        Dictionary<string, Block> PasteBlocks(Dictionary<string, Block> blocks);

        /// <summary>
        /// Delete blocks
        /// </summary>
        /// <param name="blockIds"></param>
        void DeleteBlocks(List<string> blockIds);
    }
}
