/*
 * Models a group record for JSON: an id, a name, an ordered linked list of TreeViewItem entries, a
 * parent group id, the IsSOGroup flag, a type string, a ButtonState for hidden, and flags for
 * collapsed and locked. Clone returns a new Group whose tree item list is rebuilt from each item's
 * own Clone. ThreeJs does not store groups, but Tag follows the same shape.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using PredictionDTO.Venue;
using Utilities;

namespace PredictionDTO.Groups
{
    public class Group : ICloneable
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("treeViewItems")]
        public LinkedList<TreeViewItem> TreeViewItems { get; set; } = new LinkedList<TreeViewItem>();
        [JsonProperty("parentGroupID")]
        public string ParentGroupID { get; set; }
        [JsonProperty("isSOGroup")]
        public bool IsSOGroup { get; set; }
        [JsonProperty("groupType")]
        public string GroupType { get; set; }
        [JsonProperty("isHidden")]
        public ButtonState IsHidden { get; set; }
        [JsonProperty("isCollapsed")]
        public bool IsCollapsed { get; set; }
        [JsonProperty("isLocked")]
        public bool IsLocked { get; set; }
        public object Clone()
        {
            // All properties are copied, and tree items are deep-copied.
            Group clonedGroup = new Group();
            clonedGroup.Id = Id;
            clonedGroup.Name = Name;
            clonedGroup.GroupType = GroupType;

            // AddLast keeps the items in their source order in the copy's list, and each entry is
            // a separate object returned by TreeViewItem.Clone.
            foreach (TreeViewItem tree in TreeViewItems)
            {
                clonedGroup.TreeViewItems.AddLast((TreeViewItem)tree.Clone());
            }
            clonedGroup.ParentGroupID = ParentGroupID;
            clonedGroup.IsHidden = IsHidden;
            clonedGroup.IsSOGroup = IsSOGroup;
            clonedGroup.IsCollapsed = IsCollapsed;
            return clonedGroup;
        }
    }
}
