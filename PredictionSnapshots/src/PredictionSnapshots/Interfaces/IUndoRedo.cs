using PredictionDTO.FEResponse;
using Utilities;

namespace PredictionSnapshots.Interfaces;

/// <summary>
/// Undo Redo Interface
/// </summary>
public interface IUndoRedo
{
    /// <summary>
    /// Method to Undo
    /// </summary>
    /// <param name="pageType">Type of Page</param>
    /// <param name="customActionIndex"></param>
    /// <param name="data"></param>
    /// <param name="undoRedoStateDTO"></param>
    /// <returns></returns>
    bool Undo<T>(string pageType, int customActionIndex, out T data, out UndoRedoStateDTO undoRedoStateDTO);

    /// <summary>
    /// Method to Redo
    /// </summary>
    /// <param name="pageType"></param>
    /// <param name="customActionIndex"></param>
    /// <param name="data"></param>
    /// <param name="undoRedoStateDTO"></param>
    /// <returns></returns>
    bool Redo<T>(string pageType, int customActionIndex, out T data, out UndoRedoStateDTO undoRedoStateDTO);

    /// <summary>
    /// This will set initial state with out adding Undo / Redo Item for undo redo process
    /// </summary>
    void CreateBaseSnapShot<T>(T data, string pageType);

    /// <summary>
    /// Creates a new Snapshot by calling corresponding page type object
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="userAction"></param>
    /// <param name="pageType"></param>
    /// <returns></returns>
    UndoRedoStateDTO CreateNewSnapshot<T>(T obj, string userAction, string pageType);

    /// <summary>
    /// Reports the current undo/redo state without changing the history.
    /// </summary>
    UndoRedoStateDTO GetUndoRedoDetailsForActiveTab(string pageType);


    /// <summary>
    /// An empty page type clears every history.
    /// </summary>
    void ClearUndoRedoSnapshot(string pageType = Constants.STR_EMPTY);

    /// <summary>
    /// Returns a copy of the current snapshot, or default when there is none.
    /// </summary>
    void GetCurrentSnapshot<T>(string pageType,out T data);
}
