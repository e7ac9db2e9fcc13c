using PredictionDTO.FEResponse;
using PredictionDTO.UndoRedoDTO;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// Interface for undo redo service
    /// </summary>
    public interface IUndoRedoService
    {
        /// <summary>
        /// Undo operation
        /// </summary>
        /// <returns>undoRedo data</returns>
        string Undo(UndoRedoData undoRedoData, int customActionIndex);

        /// <summary>
        /// Redo operation
        /// </summary>
        /// <returns>undoRedo data</returns>
        string RedoTransaction(UndoRedoData undoRedoData, int customActionIndex);

        /// <summary>
        /// Clear undo redo stacks and snapshots
        /// </summary>
        void ClearUndoRedo(string pageType = "");

        /// <summary>
        /// Starts the base snapshot that later undo and redo steps are measured against.
        /// </summary>
        void CreateUndoRedoBaseSnapshot();

        /// <summary>
        /// Records a snapshot for one page type, labelled with the user action.
        /// </summary>
        UndoRedoStateDTO CreateNewSnapshot(string pageType, string userAction);

        UndoRedoStateDTO GetUndoRedoDetailsForActiveTab(string pageType);

        PredictionDTO.UndoRedoDTO.UndoRedoData GetCurrentSnapshot();
    }
}
