using PredictionDTO.FEResponse;
using PredictionDTO.UndoRedoDTO;
using PredictionSnapshots.Interfaces;
using System;
using System.Collections.Generic;
using Utilities;

namespace PredictionSnapshots.PredictionUndoRedo;

public class AcousticUndoRedo : IAcousticUndoRedo
{
    #region  -Private Data Members-
    //This maintains the snapshot data
    private Dictionary<string, AcousticUndoRedoData> _snapshotData = new Dictionary<string, AcousticUndoRedoData>();

    //Stack of snapshot keys to identify the current snapshot.
    private Stack<KeyValuePair<string, string>> AcousticsSnapshotKeys = new Stack<KeyValuePair<string, string>>();

    private int AcousticsSnapshotIndex = 0;
    /// <summary>
    /// Offset from the top of the key stack to the current snapshot: 0 means the newest, -1 means
    /// empty, and larger values mean that many steps have been undone.
    /// </summary>
    private int CurrentAcousticsSnapshotPointer = -1;

    /// <summary>
    /// Keys that have fallen past the 100-item display limit; once non-empty, it keeps the trimmed
    /// list path active until cleared.
    /// </summary>
    private Dictionary<string, string> AcousticsSnapshotKeysAboveMaxLimit = new Dictionary<string, string>();
    #endregion

    /// <summary>
    /// Clears all the undo/redo snapshots when the object is finalized.
    /// </summary>
    ~AcousticUndoRedo()
    {
        //all the earlier undo/redo snaphots, will be cleared.
        ClearUndoRedoSnapshot("2");
    }

    /// <summary>
    /// This method clears all the undo and redo snapshots present and takes the two undo, redo states to a blank state.
    /// </summary>
    public void ClearUndoRedoSnapshot(string pageType = Constants.STR_EMPTY)
    {
        lock (this)
        {
            // Every key is removed from the data dictionary just before the whole dictionary is
            // cleared, so the result matches the Clear alone.
            foreach (KeyValuePair<string, string> KeyValue in AcousticsSnapshotKeys)
                _snapshotData.Remove(KeyValue.Key);

            //Clear the snapshot repository Key and its corresponding data
            AcousticsSnapshotKeys.Clear();
            _snapshotData.Clear();

            //Reset the Snapshot properties to its Initial states
            CurrentAcousticsSnapshotPointer = -1;
            AcousticsSnapshotIndex = 0;

            AcousticsSnapshotKeysAboveMaxLimit.Clear();
        }
    }

    public void CreateBaseSnapShot<T>(T data, string pageType)
    {
        // A non-AcousticUndoRedoData argument is stored as null, which later fails when that
        // snapshot is read back.
        var snapshotObject = data as AcousticUndoRedoData;
        // Undo Redo
        //creates a snapshot of the current application data and check if undo/redo is possible.
        CreateNewSnapshot(snapshotObject, "NoAction", pageType);
    }

    #region Create New Snapshot

    private UndoRedoStateDTO CreateNewSnapshot(AcousticUndoRedoData acousticUndoRedoData, string eventName, string pageType)
    {
        lock (this)
        {
            //if you are in the middle of the undo, and if there is redo operation
            //and if u do any operation in between, then, all the remaining redo can be removed.
            //Old redo snapshots are no longer required.
            for (int i = 0; i < CurrentAcousticsSnapshotPointer; i++)
            {
                string keyToRemove = AcousticsSnapshotKeys.Pop().Key;
                _snapshotData.Remove(keyToRemove);
                AcousticsSnapshotIndex--;
            }

            //Create a new key for the current snapshot. 
            string snapshotKey = "AcousticsSnapshot" + AcousticsSnapshotIndex;

            //If Data for the key doesn't already exist (maybe because user clicked undo and again clicked something else), add snapshot to repository
            if (!_snapshotData.ContainsKey(snapshotKey))
                _snapshotData.Add(snapshotKey, acousticUndoRedoData);

            //Push the snapshot key to the stack
            AcousticsSnapshotKeys.Push(new KeyValuePair<string, string>(snapshotKey, eventName));
            AcousticsSnapshotIndex++;
            // A new snapshot always becomes the current one, so redo is disabled right after.
            CurrentAcousticsSnapshotPointer = 0;
        }
        return UndoRedoState(pageType, CurrentAcousticsSnapshotPointer, AcousticsSnapshotKeys);
    }

    /// <summary>
    /// Builds the state sent to the front end: the enabled flags plus the labels on each side of
    /// the current position.
    /// </summary>
    private UndoRedoStateDTO UndoRedoState(string pageType, int currentIndex, Stack<KeyValuePair<string, string>> keyValuePairsOfSnapshot)
    {
        UndoRedoStateDTO undoRedoState = new UndoRedoStateDTO(pageType, false, false, new List<string>(), new List<string>(),
                             "prediction.geometry.undoredoenabledstate", string.Empty, Constants.STR_EMPTY);

        undoRedoState.PageType = pageType;
        undoRedoState.UndoEnabled = isUndoAllowed(currentIndex, keyValuePairsOfSnapshot.Count);
        undoRedoState.RedoEnabled = isRedoAllowed(currentIndex);

        List<string> undoRedoItems = GetUndoRedoItems(keyValuePairsOfSnapshot);

        if (undoRedoItems.Count > 0)
        {
            // Stack order is newest first. Items before currentIndex are redo labels, and items
            // after it are undo labels, excluding the oldest base entry. Example: 5 labels with
            // index 1 gives undo items 1..3 and redo item 0.
            undoRedoState.UndoItems = undoRedoItems.GetRange(currentIndex, undoRedoItems.Count - currentIndex - 1);
            undoRedoState.RedoItems = undoRedoItems.GetRange(0, currentIndex);
            // Reversed so that the redo list starts with the step nearest the current position.
            undoRedoState.RedoItems.Reverse();
        }

        // when undo stack has items that are above max limit then undo should be disabled by default
        // that is done to control the below condition (all undone) from CRC because CRC getting failed when we click undo with no items in undo stack.
        if (undoRedoState.UndoItems.Count == 0 && AcousticsSnapshotKeysAboveMaxLimit.Count > 0)
        {
            undoRedoState.UndoEnabled = false;
        }

        return undoRedoState;
    }

    private List<string> GetUndoRedoItems(Stack<KeyValuePair<string, string>> keyValuePairsOfSnapshot)
    {
        List<string> items = new List<string>();

        // The number of snapshots excluding the base one; the base snapshot is not listed as an
        // undoable action.
        int totalCount = AcousticsSnapshotIndex - 1;

        // Once more than 100 actions exist, the oldest keys are hidden from the lists and recorded
        // in the above-limit map.
        if (totalCount > PredictionConstants.UNDO_REDO_MAX_COUNT
            || AcousticsSnapshotKeysAboveMaxLimit.Count > 0)
        {
            //for FE to know if there are more undo/redo items than we're provided
            int excessItemCount = totalCount - PredictionConstants.UNDO_REDO_MAX_COUNT;

            // items greater than 100 mark them as blank
            List<string> itemKeysBelowMaxLimit = new List<string>();
            for (int i = 1; i <= excessItemCount; i++)
            {
                itemKeysBelowMaxLimit.Add("AcousticsSnapshot" + i);
            }

            //iterate and locate the above limit keys and mark them empty
            foreach (KeyValuePair<string, string> item in keyValuePairsOfSnapshot)
            {
                //item.key contains excess values
                if (!itemKeysBelowMaxLimit.Contains(item.Key) && !AcousticsSnapshotKeysAboveMaxLimit.ContainsKey(item.Key))
                {
                    items.Add(item.Value);
                }
                //once we reached un wanted items mark them
                else if (!AcousticsSnapshotKeysAboveMaxLimit.ContainsKey(item.Key))
                {
                    AcousticsSnapshotKeysAboveMaxLimit.Add(item.Key, item.Value);
                }
            }
        }
        else
        {
            //undo items
            foreach (KeyValuePair<string, string> item in keyValuePairsOfSnapshot)
            {
                items.Add(item.Value);
            }
        }

        return items;
    }

    //if current snap shot and stack count are at 100 then undo is not possible 
    private bool isUndoAllowed(int currentpointerPosition, int stackCount)
    {
        // Undo needs an older snapshot below the current one; a pointer of exactly 100 also blocks
        // it.
        return currentpointerPosition != PredictionConstants.UNDO_REDO_MAX_COUNT && (currentpointerPosition + 1) < stackCount;
    }

    //if current index is zero then no redo is not possible
    private bool isRedoAllowed(int currentpointerPosition)
    {
        return currentpointerPosition > 0;
    }

    public UndoRedoStateDTO CreateNewSnapshot<T>(T obj, string userAction, string pageType)
    {
        var acousticUndoRedoData = obj as AcousticUndoRedoData;
        return CreateNewSnapshot(acousticUndoRedoData, userAction, pageType);
    }

    public UndoRedoStateDTO GetUndoRedoDetailsForActiveTab(string pageType)
    {
        return UndoRedoState(pageType, CurrentAcousticsSnapshotPointer, AcousticsSnapshotKeys);
    }
    #endregion

    #region Redo Methods

    /// <summary>
    /// This method perform redo
    /// </summary>
    /// <param name="pageType"></param>
    /// <param name="customActionIndex"></param>
    /// <returns></returns>
    public bool Redo<T>(string pageType, int customActionIndex, out T data, out UndoRedoStateDTO undoRedoStateDTO)
    {
        bool result = false;
        AcousticUndoRedoData acousticUndoRedoData = new AcousticUndoRedoData();

        if (isRedoAllowed(CurrentAcousticsSnapshotPointer))
        {
            // customActionIndex lets a dropdown pick jump several steps at once; 0 means a single
            // step. The result is not range-checked here.
            CurrentAcousticsSnapshotPointer -= customActionIndex;//its is a custom redo when we click on undo list dropdown for redo and undo and it should be skip all items that are came before it
            CurrentAcousticsSnapshotPointer--;
            result = GetAcousticsUndoRedoData(ref acousticUndoRedoData);
        }

        // Returns a clone so that edits by the caller never change the stored snapshot. Clone is
        // called on the new empty instance when no step was taken.
        data = (T)acousticUndoRedoData.Clone();
        undoRedoStateDTO = UndoRedoState(pageType, CurrentAcousticsSnapshotPointer, AcousticsSnapshotKeys);
        return result;
    }

    /// <summary>
    /// Get Undo/Redo Data for Acoustics
    /// </summary>
    /// <param name="acousticUndoRedoData"></param>
    /// <returns></returns>
    private bool GetAcousticsUndoRedoData(ref AcousticUndoRedoData acousticUndoRedoData)
    {
        // Converts the offset from the top into the stored key number. Example: 4 keys with
        // pointer 1 reads "AcousticsSnapshot2".
        int key = AcousticsSnapshotKeys.Count - CurrentAcousticsSnapshotPointer - 1;
        string str = "AcousticsSnapshot" + key;
        _snapshotData.TryGetValue(str, out acousticUndoRedoData);

        //To perform deep copy, Copy only the copies of Link List requires some more memory. 
        //Hence directly replace/assign the new one with altered values. - minor perf improvements.
        acousticUndoRedoData.AcousticsData.SystemGroupsIdLinkedList = new LinkedList<string>(acousticUndoRedoData.AcousticsData.SystemGroupsIdLinkedList);

        return true;
    }


    #endregion

    #region Undo Methods
    /// <summary>
    /// This method performs undo
    /// </summary>
    /// <param name="pageType"></param>
    /// <param name="customActionIndex"></param>
    /// <returns></returns>
    public bool Undo<T>(string pageType, int customActionIndex, out T data, out UndoRedoStateDTO undoRedoStateDTO)
    {
        bool result = false;
        AcousticUndoRedoData acousticUndoRedoData = new AcousticUndoRedoData();
        if (isUndoAllowed(CurrentAcousticsSnapshotPointer, AcousticsSnapshotKeys.Count))
        {
            CurrentAcousticsSnapshotPointer += customActionIndex;//its is a custom undo when we click on undo list dropdown for redo and undo and it should be skip all items that are come before it
            CurrentAcousticsSnapshotPointer++;
            result = GetAcousticsUndoRedoData(ref acousticUndoRedoData);
        }

        data = (T)acousticUndoRedoData.Clone();
        undoRedoStateDTO = UndoRedoState(pageType, CurrentAcousticsSnapshotPointer, AcousticsSnapshotKeys);
        return result;
    }
    #endregion

    public void GetCurrentSnapshot<T>(string pageType, out T data)
    {
        AcousticUndoRedoData acousticUndoRedoData;
        // Same mapping as for undo and redo; an empty history gives key 0 with no entry, so the
        // data comes back null.
        int key = AcousticsSnapshotKeys.Count - CurrentAcousticsSnapshotPointer - 1;
        string str = "AcousticsSnapshot" + key;
        _snapshotData.TryGetValue(str, out acousticUndoRedoData);

        if (acousticUndoRedoData != null)
        {
            //To perform deep copy, Copy only the copies of Link List requires some more memory. 
            //Hence directly replace/assign the new one with altered values. - minor perf improvements.
            acousticUndoRedoData.AcousticsData.SystemGroupsIdLinkedList = new LinkedList<string>(acousticUndoRedoData.AcousticsData.SystemGroupsIdLinkedList);
        }

        data = (T)acousticUndoRedoData?.Clone();
    }
}
