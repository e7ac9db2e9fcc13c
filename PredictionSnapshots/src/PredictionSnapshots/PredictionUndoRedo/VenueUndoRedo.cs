using PredictionDTO.FEResponse;
using PredictionSnapshots.Interfaces;
using System;
using System.Collections.Generic;
using Utilities;

namespace PredictionSnapshots.PredictionUndoRedo;

/// <summary>
/// Venue-page history; it follows the same pointer and key rules as the acoustics history, with
/// keys "ThreeJsSnapshot" plus an index.
/// </summary>
public class VenueUndoRedo : IVenueUndoRedo
{
    /// <summary>
    /// Venue Undo Redo Data
    /// </summary>
    private readonly Dictionary<string, VenueUndoRedoData> _snapshotData = new Dictionary<string, VenueUndoRedoData>();

    /// <summary>
    /// Keys of Venue Undo Redo
    /// </summary>
    private Stack<KeyValuePair<string, string>> VenueSnapshotKeys = new Stack<KeyValuePair<string, string>>();

    private int VenueSnapshotIndex = 0;

    /// <summary>
    /// -1 when empty; 0 is the newest snapshot, and each undo adds one.
    /// </summary>
    private int CurrentVenueSnapshotPointer = -1;

    private Dictionary<string, string> VenueSnapshotKeysAboveMaxLimit = new Dictionary<string, string>();

    /// <summary>
    /// Clears all the undo/redo snapshots when the object is finalized.
    /// </summary>
    ~VenueUndoRedo()
    {
        //all the earlier undo/redo snaphots, will be cleared.
        ClearUndoRedoSnapshot("1");
    }


    /// <summary>
    /// This method clears all the undo and redo snapshots present and takes the two undo, redo states to a blank state.
    /// </summary>
    public void ClearUndoRedoSnapshot(string pageType = Constants.STR_EMPTY)
    {
        lock (this)
        {
            foreach (KeyValuePair<string, string> KeyValue in VenueSnapshotKeys)
                _snapshotData.Remove(KeyValue.Key);

            //Clear the snapshot repository Key and its corresponding data
            VenueSnapshotKeys.Clear();
            _snapshotData.Clear();

            //Reset the Snapshot properties to its Initial states
            CurrentVenueSnapshotPointer = -1;
            VenueSnapshotIndex = 0;

            VenueSnapshotKeysAboveMaxLimit.Clear();
        }
    }

    public void CreateBaseSnapShot<T>(T data, string pageType)
    {
        // A non-VenueUndoRedoData argument is stored as null and fails when read back.
        var snapshotObject = data as VenueUndoRedoData;
        //creates a snapshot of the current application data and check if undo/redo is possible.
        CreateNewSnapshot(snapshotObject, "NoAction");
    }

    #region Create New Snapshot
    /// <summary>
    /// Creates a new snapshot of Venue Data
    /// </summary>
    /// <param name="venueUndoRedoData"></param>
    /// <param name="userAction"></param>
    /// <returns></returns>
    private UndoRedoStateDTO CreateNewSnapshot(VenueUndoRedoData venueUndoRedoData, string userAction)
    {
        lock (this)
        {
            //if you are in the middle of the undo, and if there is redo operation and if u do any operation in between, then, all the remaining redo can be removed.
            //old redo snaphots are no longer required.
            for (int i = 0; i < CurrentVenueSnapshotPointer; i++)
            {
                string keyToRemove = VenueSnapshotKeys.Pop().Key;
                _snapshotData.Remove(keyToRemove);
                VenueSnapshotIndex--;
            }

            //Create a new key for the current snapshot. 
            string snapshotKey = "ThreeJsSnapshot" + VenueSnapshotIndex;

            //If Data for the key doesn't already exist (maybe because user clicked undo and again clicked something else), add snapshot to repository
            if (!_snapshotData.ContainsKey(snapshotKey))
                _snapshotData.Add(snapshotKey, venueUndoRedoData);

            VenueSnapshotKeys.Push(new KeyValuePair<string, string>(snapshotKey, userAction));
            VenueSnapshotIndex++;
            CurrentVenueSnapshotPointer = 0;
        }
        // The venue state is always reported as page "1", whatever page type the caller passed.
        return UndoRedoState("1", CurrentVenueSnapshotPointer, VenueSnapshotKeys);
    }

    private UndoRedoStateDTO UndoRedoState(string pageType, int currentIndex, Stack<KeyValuePair<string, string>> keyValuePairsOfSnapshot)
    {
        UndoRedoStateDTO undoRedoState = new UndoRedoStateDTO("1", false, false, new List<string>(), new List<string>(),
                                         "prediction.geometry.undoredoenabledstate", string.Empty, Constants.STR_EMPTY);

        undoRedoState.PageType = pageType;
        undoRedoState.UndoEnabled = isUndoAllowed(currentIndex, keyValuePairsOfSnapshot.Count);
        undoRedoState.RedoEnabled = isRedoAllowed(currentIndex);

        List<string> undoRedoItems = GetUndoRedoItems(keyValuePairsOfSnapshot);

        if (undoRedoItems.Count > 0)
        {
            // Labels are newest first: redo labels come before currentIndex and undo labels after
            // it, with the oldest base entry left out.
            undoRedoState.UndoItems = undoRedoItems.GetRange(currentIndex, undoRedoItems.Count - currentIndex - 1);
            undoRedoState.RedoItems = undoRedoItems.GetRange(0, currentIndex);
            undoRedoState.RedoItems.Reverse();
        }

        // when undo stack has items that are above max limit then undo should be disabled by default
        // that is done to control the below condition (all undone) from CRC because CRC getting failed when we click undo with no items in undo stack.
        if(undoRedoState.UndoItems.Count ==0 && VenueSnapshotKeysAboveMaxLimit.Count > 0)
        {
            undoRedoState.UndoEnabled = false;
        }

        return undoRedoState;
    }

    private List<string> GetUndoRedoItems(Stack<KeyValuePair<string, string>> keyValuePairsOfSnapshot)
    {
        List<string> items = new List<string>();  
        
        // Example: 105 snapshots gives 104 actions and an excess of 4, so
        // "ThreeJsSnapshot1".."ThreeJsSnapshot4" are hidden and recorded.
        int totalCount = VenueSnapshotIndex - 1;

        if (totalCount > PredictionConstants.UNDO_REDO_MAX_COUNT 
            || VenueSnapshotKeysAboveMaxLimit.Count>0)
        {
            //for FE to know if there are more undo/redo items than we're provided
            int excessItemCount = totalCount - PredictionConstants.UNDO_REDO_MAX_COUNT;
                       
            // items greater than 100 mark them as blank
            List<string> itemKeysBelowMaxLimit = new List<string>();
            for (int i = 1; i <= excessItemCount; i++)
            {
                itemKeysBelowMaxLimit.Add("ThreeJsSnapshot" + i);
            }

            //iterate and locate the above limit keys and mark them empty
            foreach (KeyValuePair<string, string> item in keyValuePairsOfSnapshot)
            {
                //item.key contains excess values
                if (!itemKeysBelowMaxLimit.Contains(item.Key) && !VenueSnapshotKeysAboveMaxLimit.ContainsKey(item.Key))
                {                  
                    items.Add(item.Value);
                }
                //once we reached un wanted items mark them
                else if (!VenueSnapshotKeysAboveMaxLimit.ContainsKey(item.Key))
                {
                    VenueSnapshotKeysAboveMaxLimit.Add(item.Key, item.Value);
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
        // Undo needs an older snapshot than the current one, and is also blocked when the pointer
        // is exactly 100.
        return currentpointerPosition != PredictionConstants.UNDO_REDO_MAX_COUNT && (currentpointerPosition + 1) < stackCount;
    }

    //if current index is zero then no redo is not possible
    private bool isRedoAllowed(int currentpointerPosition)
    {
        return currentpointerPosition > 0;
    }

    public UndoRedoStateDTO CreateNewSnapshot<T>(T data, string userAction, string pageType)
    {
        var venueUndoRedoData = data as VenueUndoRedoData;
        return CreateNewSnapshot(venueUndoRedoData, userAction);
    }

    #endregion

    #region Redo Methods

    public bool Redo<T>(string pageType, int customActionIndex, out T data, out UndoRedoStateDTO undoRedoStateDTO)
    {
        bool result = false;
        VenueUndoRedoData venueUndoRedoData = new VenueUndoRedoData();

        if (isRedoAllowed(CurrentVenueSnapshotPointer))
        {
            // Jumps customActionIndex extra steps for a dropdown pick; the value is not
            // range-checked here.
            CurrentVenueSnapshotPointer -= customActionIndex;//its is a custom redo when we click on undo list dropdown for redo and undo and it should be skip all items that are came before it
            CurrentVenueSnapshotPointer--;
            result = GetVenueUndoRedoData(ref venueUndoRedoData);
        }

        // Data is cloned inside the lookup, so the stored snapshot stays untouched; with no step
        // taken, a new empty instance is returned.
        data = (T)(Object)venueUndoRedoData;
        undoRedoStateDTO = UndoRedoState("1", CurrentVenueSnapshotPointer, VenueSnapshotKeys);
        return result;
    }
    #endregion

    #region Undo Methods

    public bool Undo<T>(string pageType, int customActionIndex, out T data, out UndoRedoStateDTO undoRedoStateDTO)
    {
        bool result = false;
        VenueUndoRedoData venueUndoRedoData = new VenueUndoRedoData();
        if (isUndoAllowed(CurrentVenueSnapshotPointer, VenueSnapshotKeys.Count))
        {
            CurrentVenueSnapshotPointer += customActionIndex;//its is a custom undo when we click on undo list dropdown for redo and undo and it should be skip all items that are come before it
            CurrentVenueSnapshotPointer++;
            result = GetVenueUndoRedoData(ref venueUndoRedoData);
        }

        data = (T)(Object)venueUndoRedoData;
        undoRedoStateDTO = UndoRedoState("1", CurrentVenueSnapshotPointer, VenueSnapshotKeys);
        return result;
    }

    /// <summary>
    /// Get Undo/Redo Data for Venue
    /// </summary>
    /// <param name="venueUndoRedoData"></param>
    /// <returns></returns>
    private bool GetVenueUndoRedoData(ref VenueUndoRedoData venueUndoRedoData)
    {
        // Example: 3 keys with pointer 0 gives key 2, the newest snapshot.
        int key = VenueSnapshotKeys.Count - CurrentVenueSnapshotPointer - 1;
        string str = "ThreeJsSnapshot" + key;
        _snapshotData.TryGetValue(str, out venueUndoRedoData);

        venueUndoRedoData = (VenueUndoRedoData)venueUndoRedoData.Clone();
        

        return true;
    }
    #endregion

    public UndoRedoStateDTO GetUndoRedoDetailsForActiveTab(string pageType)
    {
        return UndoRedoState("1", CurrentVenueSnapshotPointer, VenueSnapshotKeys);
    }

    public void GetCurrentSnapshot<T>(string pageType ,out T data)
    {
        VenueUndoRedoData venueUndoRedoData;
        int key = VenueSnapshotKeys.Count - CurrentVenueSnapshotPointer - 1;
        string str = "ThreeJsSnapshot" + key;
        _snapshotData.TryGetValue(str, out venueUndoRedoData);

        // Null when the history is empty; otherwise a clone, so the caller cannot modify the
        // stored snapshot.
        data = (T)venueUndoRedoData?.Clone();
    }
}
