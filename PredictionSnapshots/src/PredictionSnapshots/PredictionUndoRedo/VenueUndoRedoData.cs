using PredictionDTO.GCFThreeJS;
using PredictionDTO.Venue;
using System;
using System.Collections.Generic;

namespace PredictionSnapshots.PredictionUndoRedo;

/// <summary>
/// Venue Undo Redo Data
/// </summary>
public class VenueUndoRedoData:ICloneable
{
    #region Public Properties

    //THREEJS DTO
    public ThreeJs ThreeJs { get; set; } = new ThreeJs();

    //PLANE ERRORS FOR VENUE
    public Dictionary<string, List<string>> PlaneErrors { get; set; } = new Dictionary<string, List<string>>();

    /// <summary>
    /// VenueTreeViewItemsRepository used for Venue Undo redo tree to backend
    /// </summary>
    public Dictionary<string, LinkedList<TreeViewItem>> VenueTreeViewItemsRepository { get; set; } = new Dictionary<string, LinkedList<TreeViewItem>>();

    /// <summary>
    /// Deep copy, so that the stored snapshot and the working copy never share plane errors or tree
    /// items.
    /// </summary>
    public object Clone()
    {
        VenueUndoRedoData data = new VenueUndoRedoData();
        data.ThreeJs = (ThreeJs)ThreeJs.Clone();

        foreach (KeyValuePair<string, List<string>> keyValuePair in PlaneErrors)
        {
            List<string> PlaneErrorMessages = new List<string>();
            foreach (String message in keyValuePair.Value)
            {
                PlaneErrorMessages.Add(message);
            }
            // Each message list is copied so that later edits to the source lists leave this
            // snapshot unchanged.
            data.PlaneErrors.Add(keyValuePair.Key, PlaneErrorMessages);
        }

        // LinkedList ensures the sequence of insertion
        //For undo snapshot, Create a new Link List and copy all the data to create a new copy. Without this, requires creation of deep copy. 
        foreach (KeyValuePair<string, LinkedList<TreeViewItem>> keyValuePair in VenueTreeViewItemsRepository)
        {
            // Rebuilt in the same order, because the tree relies on the linked-list insertion
            // sequence.
            LinkedList<TreeViewItem> treeViewItems = new LinkedList<TreeViewItem>();
            foreach (TreeViewItem treeViewItem in keyValuePair.Value)
            {
                //To perform deep copy, need to copy each TreeViewItem. Without this requires creation of deep copy with complex logic/bugs/more memory.
                treeViewItems.AddLast((TreeViewItem)treeViewItem.Clone());
            }
            data.VenueTreeViewItemsRepository.Add(keyValuePair.Key, treeViewItems);
        }
        return data;
    }
    #endregion
}
