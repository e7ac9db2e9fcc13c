/*
 * Implements cut, copy and paste for planes and blocks. Cut and copy snapshot the selected planes
 * plus cloned blocks into the clipboard store along with a cut flag, and return the front-end
 * state for the paste option. The paste paths read that snapshot and build new pasted planes and
 * objects through the common planes service. After pasting from a cut they call Clear on that
 * service, matching the cut flag set on it when the cut was made. Block-only paste and delete pass
 * through to the lines block service.
 */
using System.Collections.Concurrent;
using System.Reflection;
using PredictionDTO.FEResponse;
using PredictionDTO.GCFThreeJS;
using VenueSynthesisDataAccess.Interfaces.Venue;
using Utilities;

namespace VenueSynthesisService.Interfaces
{
    public class OperationsService : IOperationsService
    {
        private readonly IOperationsClipboardAccess _operationsClipboard;
        private readonly IVSVenueDataAccess _venueData;
        private readonly ICommonSOAndPlanesService _commonSOAndPlanesService;
        private readonly ILinesBlockService _linesBlockService;
        private const string NULL_STRING = "NULL";

        public OperationsService(IOperationsClipboardAccess operationsClipboard, IVSVenueDataAccess venueData, ICommonSOAndPlanesService commonSOAndPlanesService,
        ILinesBlockService linesBlockService)
        {
            _operationsClipboard = operationsClipboard;
            _venueData = venueData;
            _commonSOAndPlanesService = commonSOAndPlanesService;
            _linesBlockService = linesBlockService;
        }
        /// <summary>
        /// Snapshots the selection as a cut, then flags the shared planes service; the paste option
        /// is enabled if anything was selected.
        /// </summary>
        public PasteStateDTO CutRequest(List<string> planeIds, List<string> blockIds)
        {
            SetThreeJsDataToClipboard(planeIds, blockIds, true);
            _commonSOAndPlanesService.SetIsCutOperationFlag();
            return GetPasteOptionState(planeIds, blockIds);
        }

        /// <summary>
        /// Clearing the shared planes service here resets any cut flag left by an earlier cut, so a
        /// later paste is treated as a copy.
        /// </summary>
        public PasteStateDTO CopyRequest(List<string> planeIds, List<string> blockIds)
        {
            SetThreeJsDataToClipboard(planeIds, blockIds, false);
            _commonSOAndPlanesService.Clear();
            return GetPasteOptionState(planeIds, blockIds);
        }

        /// <summary>
        /// Unlike the other paste entry points, exceptions propagate to the caller and the id map
        /// from old to new temporary object ids is returned.
        /// </summary>
        public ThreeJs GetDataFromClipboard(out ConcurrentDictionary<string, string> oldRealvsNewTempObjectIds)
        {
            return Paste(out oldRealvsNewTempObjectIds);
        }

        /// <summary>
        /// Before pasting, this path remaps any tag no longer present in the venue to "t_1". Any
        /// exception is logged and null is returned.
        /// </summary>
        public ThreeJs GetDataFromClipboardForPaste()
        {
            ThreeJs threeJS = null;
            try
            {
                bool isCut = _operationsClipboard.GetCutState();
                ThreeJs clipBoardthreeJs = _operationsClipboard.GetThreeJs();
                UpdateTagsForPlanesAndLines(clipBoardthreeJs);
                ConcurrentDictionary<string, string> oldRealvsNewTempObjectIds = null;
                threeJS = _commonSOAndPlanesService.CreatePastedPlanesAndSO(clipBoardthreeJs, out oldRealvsNewTempObjectIds);
                if (isCut) _commonSOAndPlanesService.Clear();
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
            return threeJS;
        }

        /// <summary>
        /// Edits the clipboard's ThreeJs in place: each plane or block whose tag is not available
        /// in the venue is moved to "t_1".
        /// </summary>
        private void UpdateTagsForPlanesAndLines(ThreeJs threeJs)
        {
            foreach (var planeDataPair in threeJs.PlaneDataCollection)
            {
                bool tagAvailable = _venueData.IsTagAvailable(planeDataPair.Value.TagId);
                if (!tagAvailable)
                {
                    planeDataPair.Value.TagId = "t_1";
                }
            }

            foreach (var blockPair in threeJs.Blocks)
            {
                bool tagAvailable = _venueData.IsTagAvailable(blockPair.Value.TagId);
                if (!tagAvailable)
                {
                    blockPair.Value.TagId = "t_1";
                }
            }
        }

        private ThreeJs Paste(out ConcurrentDictionary<string, string> oldRealvsNewTempObjectIds)
        {
            bool isCut = _operationsClipboard.GetCutState();
            ThreeJs clipBoardthreeJs = _operationsClipboard.GetThreeJs();
            ThreeJs pasteThreeJs = _commonSOAndPlanesService.CreatePastedPlanesAndSO(clipBoardthreeJs, out oldRealvsNewTempObjectIds);
            if (isCut) _commonSOAndPlanesService.Clear();
            return pasteThreeJs;
        }

        /// <summary>
        /// Same as Paste without the tag remapping; the old-to-new id map is discarded, and on any
        /// exception the error is logged and null returned.
        /// </summary>
        public ThreeJs PasteHereTransaction(string groupId)
        {
            ThreeJs threeJS = null;
            try
            {
                bool isCut = _operationsClipboard.GetCutState();
                ThreeJs clipBoardthreeJs = _operationsClipboard.GetThreeJs();
                ConcurrentDictionary<string, string> oldRealvsNewTempObjectIds = null;
                threeJS = _commonSOAndPlanesService.CreatePastedPlanesAndSO(clipBoardthreeJs, out oldRealvsNewTempObjectIds);
                if (isCut) _commonSOAndPlanesService.Clear();
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }

            return threeJS;
        }

        /// <summary>
        /// Clears both the shared planes service state and the clipboard store, so no cut flag or
        /// snapshot survives.
        /// </summary>
        public void ClearClipboard()
        {
            _commonSOAndPlanesService.Clear();
            _operationsClipboard.Clear();
        }

        public PasteStateDTO GetPasteStateDisabled()
        {
            return DisabledState("prediction.geometry.pasteoptionstate");
        }

        public PasteStateDTO GetPastePointsStateDisabled()
        {
            return DisabledState("prediction.geometry.pastepointsoptionstate");
        }

        /// <summary>
        /// Enabled when at least one plane or block is selected; with zero of each the option is
        /// reported disabled with "FAILURE". Null lists throw.
        /// </summary>
        private static PasteStateDTO GetPasteOptionState(List<string> planeIds, List<string> blockIds)
        {
            if (planeIds.Count == 0 && blockIds.Count == 0)
            {
                return DisabledState("prediction.geometry.pasteoptionstate");
            }

            return EnabledState("prediction.geometry.pasteoptionstate");
        }

        private static PasteStateDTO DisabledState(string eventType)
        {
            return new PasteStateDTO(false, eventType, "FAILURE", "");
        }

        private static PasteStateDTO EnabledState(string eventType)
        {
            return new PasteStateDTO(true, eventType, "SUCCESS", "");
        }

        /// <summary>
        /// Blocks are cloned from the venue data and ids that return no block are skipped. A block
        /// id listed twice makes Dictionary.Add throw before the clipboard is set.
        /// </summary>
        private void SetThreeJsDataToClipboard(List<string> planeIds, List<string> blockIds, bool isCut = false)
        {
            ThreeJs planesandpoints = _venueData.GetThreeJsData(planeIds, true);

            foreach (var blockId in blockIds)
            {
                Block block = _venueData.GetClonedBlock(blockId);
                if (block != null)
                    planesandpoints.Blocks.Add(blockId, block);
            }
            _operationsClipboard.SetClipboard(planeIds, blockIds, planesandpoints, isCut);
        }

        public Dictionary<string, Block> PasteBlocks(Dictionary<string, Block> blocks)
        {
            return _linesBlockService.PasteBlocks(blocks);
        }

        public void DeleteBlocks(List<string> blockIds)
        {
            _linesBlockService.DeleteBlocks(blockIds);
        }
    }
}
