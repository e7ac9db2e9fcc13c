/*
 * Models a tag record for JSON with the same shape as Group, adding a category string, a colour
 * string and a solo flag. The fields are an id, a name, an ordered linked list of TreeViewItem
 * entries, a parent tag id, the IsSOTag flag, a type string, a ButtonState for hidden, and flags
 * for collapsed and locked. Clone builds a new Tag and rebuilds the tree item list from each
 * item's Clone. ThreeJs.Clone and SpecialGeometryResponse depend on this.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using PredictionDTO.Venue;
using Utilities;

namespace PredictionDTO.Groups
{
    public class Tag : ICloneable
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        /// <summary>
        /// Starts empty, so a Tag built in code can be cloned or appended to without first creating
        /// the list.
        /// </summary>
        [JsonProperty("treeViewItems")]
        public LinkedList<TreeViewItem> TreeViewItems { get; set; } = new LinkedList<TreeViewItem>();
        [JsonProperty("parentTagID")]
        public string ParentTagID { get; set; }
        [JsonProperty("isSOTag")]
        public bool IsSOTag { get; set; }
        [JsonProperty("tagType")]
        public string TagType { get; set; }
        [JsonProperty("isHidden")]
        public ButtonState IsHidden { get; set; }
        [JsonProperty("isCollapsed")]
        public bool IsCollapsed { get; set; }
        [JsonProperty("isLocked")]
        public bool IsLocked { get; set; }
        [JsonProperty("tagCategory")]
        public string TagCategory { get; set; }
        [JsonProperty("color")]
        public string Color { get; set; }
        [JsonProperty("isSolo")]
        public bool IsSolo { get; set; }
        public object Clone()
        {
            // TagType is copied along with the other fields.
            Tag clonedtag = new Tag();
            clonedtag.Id = Id;
            clonedtag.Name = Name;

            // Each item is cloned and appended with AddLast, so the copy owns its own list in the
            // source's order.
            foreach (TreeViewItem tree in TreeViewItems)
            {
                clonedtag.TreeViewItems.AddLast((TreeViewItem)tree.Clone());
            }
            clonedtag.ParentTagID = ParentTagID;
            clonedtag.IsHidden = IsHidden;
            clonedtag.IsSOTag = IsSOTag;
            clonedtag.TagType = TagType;
            clonedtag.IsCollapsed = IsCollapsed;
            clonedtag.TagCategory = TagCategory;
            clonedtag.Color = Color;
            clonedtag.IsSolo = IsSolo;
            return clonedtag;
        }
    }
}
