/*
 * Upgrades a saved project from the group-based scene format to the tag-based one. The old model
 * is deserialized, its plain settings are copied across, and ConvertToThreeJsWithTags rebuilds the
 * scene in a fixed series of steps. Planes are converted and retagged, and groups become tags
 * whose numbers are shifted up by one so that t_1 can hold Untagged. Any planes sitting directly
 * in a folder are moved into a new child tag, and SOs, tree items and blocks are then updated. The
 * steps share and mutate the new ThreeJs, its tag dictionary and its plane collection, so their
 * order matters.
 */
using Newtonsoft.Json;
using PredictionDTO;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Groups;
using PredictionDTO.Projects;
using PredictionDTO.SpecialObject;
using PredictionDTO.Venue;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using Formatting = Newtonsoft.Json.Formatting;

namespace PredictionVersionManager.Services
{
    public static class ThreeJsWithTagsUpdater
    {
        /// <summary>
        /// Deserializes the data as the group-based model using the given settings, then fills a
        /// new SaveProjectModel in two steps: plain settings are copied across, and the scene is
        /// rebuilt with tags.
        /// </summary>
        public static SaveProjectModel GetSaveProjectModelWithTags(string data, JsonSerializerSettings settings)
        {
            var saveModelWithGroups = JsonConvert.DeserializeObject<SaveProjectModelWithGroup>(data, settings);
            var result = new SaveProjectModel();
            CopyUnchangedModel(saveModelWithGroups, result);
            GetThreeJsWithTags(saveModelWithGroups, result);
            return result;
        }

        private static void GetThreeJsWithTags(SaveProjectModelWithGroup saveModelWithGroups, SaveProjectModel saveProjectModel)
        {
            saveProjectModel.ThreeJs = ConvertToThreeJsWithTags(saveModelWithGroups.ThreeJs);
            // The repository gets copies of each tag's tree items, as a saved file holds them apart,
            // so renaming plane ids in one does not rename them twice.
            saveProjectModel.VenueTreeViewItemsRepository = new Dictionary<string, LinkedList<TreeViewItem>>();
            foreach (var item in saveProjectModel.ThreeJs.Tags)
            {
                saveProjectModel.VenueTreeViewItemsRepository.Add(item.Key, new LinkedList<TreeViewItem>(item.Value.TreeViewItems.Select(x => (TreeViewItem)x.Clone())));
            }
        }

        /// <summary>
        /// Each step writes into result in place and relies on the earlier ones. fileName is used
        /// only to name the extra tags made for folders.
        /// </summary>
        public static ThreeJs ConvertToThreeJsWithTags(ThreeJsOld threeJsOld, string fileName = "")
        {
            var result = new ThreeJs();

            result.BalconySO = threeJsOld.BalconySO;
            result.NormalSO = threeJsOld.NormalSO;
            result.RevolutionSO = threeJsOld.RevolutionSO;
            result.DeletedVertices = threeJsOld.DeletedVertices;

            result.PlaneDataCollection = GetPlaneDataCollection(threeJsOld.PlaneDataCollection);
            // This must run before ConvertGroupsToTags. Untagged collects the planes whose TagId
            // is already t_1, and SO planes still need their unshifted group number to find their
            // object.
            UpdateTagsInPlanes(result.PlaneDataCollection, threeJsOld);

            result.Tags = ConvertGroupsToTags(result.PlaneDataCollection, threeJsOld.Groups, out var folderIdsAndName);

            result.VenueDrawings = threeJsOld.VenueDrawings;
            result.Vertices = threeJsOld.Vertices;

            // This runs after the tags exist, because it reads the folder tags' tree items and
            // picks the next free number from the full tag set.
            UpdatePlanesWithFolderIds(result.PlaneDataCollection, folderIdsAndName, result.Tags, fileName);
            UpdateObjectIds(result);
            UpdateSoNames(result, threeJsOld);
            UpdateTreeViewItems(result);
            UpdateTagsInLines(result, threeJsOld.Blocks, fileName);
            return result;
        }

        private static void UpdateTagsInLines(ThreeJs threejs, Dictionary<string, Block> blocks, string fileName)
        {
            // Block tag ids are rewritten in place with the same shift as groups, so "g_2" becomes
            // "t_3". A block with no tag id goes to Untagged t_1.
            foreach (var item in blocks)
            {
                item.Value.TagId = string.IsNullOrEmpty(item.Value.TagId)
                    ? "t_1"
                    : ConvertGroupIdToTagId(item.Value.TagId);
            }
            threejs.Blocks = blocks;
        }

        private static void UpdateTreeViewItems(ThreeJs threeJs)
        {
            // Planes that sat directly under the old root group are moved into Untagged. The query
            // is materialised into a list, so removing items from "t_0" in the second loop doesn't
            // change what it yields.
            if (threeJs.Tags.TryGetValue("t_0", out var tag_0))
            {
                var tag_0_planes = tag_0.TreeViewItems.Where(x => x.ItemId.StartsWith("p_")).ToList();
                foreach (var item in tag_0_planes)
                {
                    item.ItemType = TagCategory.Plane;
                    // Untagged already lists the root planes, so each is added only once.
                    if (!threeJs.Tags["t_1"].TreeViewItems.Any(x => x.ItemId == item.ItemId))
                        threeJs.Tags["t_1"].TreeViewItems.AddLast(item);
                }
                foreach (var item in tag_0_planes)
                {
                    threeJs.Tags["t_0"].TreeViewItems.Remove(item);
                }
            }
            // This is where the remaining group ids in tree items become tag ids. Entries that
            // point to groups which got no tag, such as SO groups, are dropped here.
            foreach (var tag in threeJs.Tags)
            {
                tag.Value.TreeViewItems = GetTreeViewItems(threeJs.Tags, tag.Value.TreeViewItems, tag.Value.TagCategory);
            }
        }

        /// <summary>
        /// Each SO takes the name of the old group its GroupId names, still in the old g_ form. An
        /// SO whose group is missing keeps its name.
        /// </summary>
        private static void UpdateSoNames(ThreeJs threeJs, ThreeJsOld threeJsOld)
        {
            foreach (var item in threeJs.BalconySO)
            {
                if (threeJsOld.Groups.TryGetValue(item.Value.GroupId, out var group))
                    item.Value.Name = group.Name;
            }
            foreach (var item in threeJs.RevolutionSO)
            {
                if (threeJsOld.Groups.TryGetValue(item.Value.GroupId, out var group))
                    item.Value.Name = group.Name;
            }
            foreach (var item in threeJs.NormalSO)
            {
                if (threeJsOld.Groups.TryGetValue(item.Value.GroupId, out var group))
                    item.Value.Name = group.Name;
            }

        }

        private static void UpdateObjectIds(ThreeJs threeJs)
        {
            // Appends the ids of balcony, then normal, then revolution SOs. Existing entries stay
            // and duplicates aren't checked.
            threeJs.ObjectIds.AddRange(threeJs.BalconySO.Values.Select(x => x.Id));
            threeJs.ObjectIds.AddRange(threeJs.NormalSO.Values.Select(x => x.Id));
            threeJs.ObjectIds.AddRange(threeJs.RevolutionSO.Values.Select(x => x.Id));
        }

        /// <summary>
        /// Keys are reused as they are and only the values are converted, so plane ids don't
        /// change.
        /// </summary>
        private static ConcurrentDictionary<string, ThreeJsPlaneData> GetPlaneDataCollection(ConcurrentDictionary<string, ThreeJsPlaneDataOld> planeDataCollection)
        {
            ConcurrentDictionary<string, ThreeJsPlaneData> result = new ConcurrentDictionary<string, ThreeJsPlaneData>();
            foreach (var item in planeDataCollection)
            {
                var convertedPlane = ConvertPlaneDataOldToNew(item.Value);
                result[item.Key] = convertedPlane;
            }
            return result;
        }

        /// <summary>
        /// TagId is built from the number in GroupId without the shift that ConvertGroupIdToTagId
        /// applies, so GroupId "g_3" gives "t_3". UpdateTagsInPlanes shifts it later. A GroupId
        /// without an underscore makes the index lookup throw.
        /// </summary>
        public static ThreeJsPlaneData ConvertPlaneDataOldToNew(ThreeJsPlaneDataOld plane)
        {
            return new ThreeJsPlaneData
            {
                ACENormalDirValue = plane.ACENormalDirValue,
                D = plane.D,
                D_Map = plane.D_Map,
                HAngle = plane.HAngle,
                Id = plane.Id,
                IsDegenarate = plane.IsDegenarate,
                IsHidden = plane.IsHidden,
                IsLocked = plane.IsLocked,
                IsMapped = plane.IsMapped,
                IsSOPlane = plane.IsSOPlane,
                ListeningHeightType = plane.ListeningHeightType,
                Name = plane.Name,
                NormalDirValue = plane.NormalDirValue,
                Normals = plane.Normals,
                RAngle = plane.RAngle,
                RequestId = plane.RequestId,
                TriangulatedValues = plane.TriangulatedValues,
                Type = plane.Type,
                Value = plane.Value,
                VAngle = plane.VAngle,
                VenueDrawingId = plane.VenueDrawingId,
                VenueShape = plane.VenueShape,
                Loops = plane.Loops,
                TagId = "t_" + plane.GroupId.Split('_')[1],
                Projection2D = plane.Projection2D,
            };
        }

        /// <summary>
        /// Planes placed directly in a folder are moved into one new child tag per folder. Folders
        /// that hold no planes get no new tag. The plane keys are gathered into a list first, so
        /// only plane values change while the collection is being filtered.
        /// </summary>
        private static void UpdatePlanesWithFolderIds(ConcurrentDictionary<string, ThreeJsPlaneData> planeDataCollection,
            Dictionary<string, string> folderIdsAndName, Dictionary<string, Tag> tags, string fileName)
        {
            foreach (string tagId in folderIdsAndName.Keys)
            {
                var planesInTag = planeDataCollection.Where(x => x.Value.TagId.Equals(tagId)).Select(x => x.Key).ToList();
                if (planesInTag.Any())
                {
                    var newTagId = CreateNewTag(tagId, folderIdsAndName[tagId], tags, fileName);
                    foreach (var planeId in planesInTag)
                    {
                        planeDataCollection[planeId].TagId = newTagId;
                    }
                }
            }
        }

        private static string CreateNewTag(string tagId, string tagName, Dictionary<string, Tag> tags, string fileName)
        {
            // The new number is one more than that of the key sorting first when keys are ordered
            // descending by HelperMethods.PadNumbers; if that key is "t_7", the new tag is "t_8".
            int maxTagNumber = Convert.ToInt32(tags.OrderByDescending(x => HelperMethods.PadNumbers(x.Key))
            .FirstOrDefault().Key.Split('_')[1]);
            // A folder named exactly after a non-empty fileName loses the extension before
            // "Untagged_" is prefixed.
            var name = !string.IsNullOrEmpty(fileName) && tagName.Equals(fileName) ?
                System.IO.Path.GetFileNameWithoutExtension(fileName) :
                tagName;

            var tag = new Tag
            {
                Id = "t_" + (maxTagNumber + 1).ToString(),
                IsSOTag = false,
                ParentTagID = tagId,
                Name = "Untagged_" + name,
                Color = TagColorPicker.GetNextColor(),
                TagCategory = TagCategory.TAG.ToString()
            };
            tags[tag.Id] = tag;
            // The folder's plane entries are copied into a new list for the new tag. They are then
            // removed from the folder by walking that new list, so the folder's own list isn't
            // changed while it is being read.
            tags[tag.Id].TreeViewItems = new LinkedList<TreeViewItem>(tags[tagId].TreeViewItems.Where(x => x.ItemId.StartsWith("p_")));
            foreach (var item in tags[tag.Id].TreeViewItems)
            {
                tags[tagId].TreeViewItems.Remove(item);
            }
            // In place of its planes, the folder now lists the new tag as a child entry at its
            // end.
            tags[tagId].TreeViewItems.AddLast(new TreeViewItem(tag.Id, TagCategory.TAG));
            return tag.Id;
        }

        private static void UpdateTagsInPlanes(ConcurrentDictionary<string, ThreeJsPlaneData> planeDataCollection,
            ThreeJsOld threeJsOld)
        {
            foreach (var item in planeDataCollection)
            {
                // An SO plane moves to Untagged and records the object it belongs to. The lookup
                // runs before TagId is overwritten, because it needs the old group number.
                if (item.Value.IsSOPlane)
                {
                    item.Value.ObjectId = GetObjectIdForSoPlane(threeJsOld, item.Value.TagId);
                    item.Value.TagId = "t_1";
                }
                else
                {
                    // Other planes get the shifted id, so "t_3" becomes "t_4". The old root, t_0,
                    // isn't shifted by the conversion, so it is sent to Untagged t_1 instead.
                    var newTagId = ConvertGroupIdToTagId(item.Value.TagId);
                    item.Value.TagId = !string.IsNullOrEmpty(item.Value.TagId) && item.Value.TagId.Equals("t_0")
                        ? "t_1"
                        : newTagId;
                }
            }
        }

        /// <summary>
        /// Swapping the prefix back turns the plane's unshifted TagId into the old group id, so
        /// "t_3" becomes "g_3". Balcony SOs are searched first, then normal, then revolution. The
        /// key of the first match wins, and an empty string is returned if nothing matches.
        /// </summary>
        private static string GetObjectIdForSoPlane(ThreeJsOld threeJsOld, string tagId)
        {
            var objectId = string.Empty;
            tagId = tagId.Replace("t_", "g_");

            var balconySO = threeJsOld.BalconySO.Where(x => x.Value.GroupId == tagId);
            if (balconySO.Any())
            {
                objectId = balconySO.First().Key;
            }
            else
            {
                var normalSO = threeJsOld.NormalSO.Where(x => x.Value.GroupId == tagId);
                if (normalSO.Any())
                {
                    objectId = normalSO.First().Key;
                }
                else
                {
                    var revolutionSO = threeJsOld.RevolutionSO.Where(x => x.Value.GroupId == tagId);
                    if (revolutionSO.Any())
                    {
                        objectId = revolutionSO.First().Key;
                    }
                }
            }
            return objectId;
        }

        /// <summary>
        /// Untagged t_1 is built first from the planes already tagged t_1. Every non-SO group then
        /// becomes a tag under its shifted id, while SO groups only have their shifted ids noted.
        /// folderIdsAndName receives the id and name of each folder tag.
        /// </summary>
        private static Dictionary<string, Tag> ConvertGroupsToTags(ConcurrentDictionary<string, ThreeJsPlaneData> planeDataCollection,
            Dictionary<string, Group> groups, out Dictionary<string, string> folderIdsAndName)
        {
            var tags = new Dictionary<string, Tag>();
            var untagTag = new Tag
            {
                Id = "t_1",
                ParentTagID = "t_0",
                Name = "Untagged",
                Color = TagColorPicker.GetUntaggedColor(),
                TagCategory = TagCategory.UNTAGGED.ToString(),
                TreeViewItems = GetTreeViewItemsUntagged(planeDataCollection)
            };
            tags["t_1"] = untagTag;
            folderIdsAndName = new Dictionary<string, string>();
            var soGroupIds = new List<string>();
            foreach (var group in groups)
            {
                var tagId = ConvertGroupIdToTagId(group.Key);
                if (!group.Value.IsSOGroup)
                {
                    var tag = ConvertToTag(group.Value, tagId, groups.Values);
                    tags[tagId] = tag;
                    if (IsAFolder(tag))
                    {
                        folderIdsAndName.Add(tag.Id, tag.Name);
                    }
                }
                else
                {
                    soGroupIds.Add(tagId);
                }
            }
            // This needs the old root g_0 to be a non-SO group; without it t_0 is missing and the
            // indexer throws KeyNotFoundException. Untagged is placed first under the root.
            tags["t_0"].TreeViewItems.AddFirst(new TreeViewItem("t_1", TagCategory.UNTAGGED));

            foreach (var tag in tags)
            {
                // Matching entries are gathered before any are removed, because a LinkedList can't
                // be changed while it is being enumerated.
                var untaggedPlanes = new List<TreeViewItem>();
                foreach (var item in tag.Value.TreeViewItems.Where(x => soGroupIds.Contains(x.ItemId)))
                {
                    untaggedPlanes.Add(item);
                }
                foreach (var item in untaggedPlanes)
                {
                    tag.Value.TreeViewItems.Remove(item);
                }
            }
            return tags;
        }

        private static bool IsAFolder(Tag tag)
        {
            // t_0 and t_1 are never counted as folders, so neither gets an Untagged_ child tag.
            return tag.Id != "t_0" && tag.Id != "t_1" && tag.TagCategory.Equals(TagCategory.FOLDER.ToString());
        }

        private static string ConvertGroupIdToTagId(string groupId)
        {
            // Numbers above zero move up by one so that t_1 stays free for Untagged: g_0 gives
            // t_0, g_1 gives t_2 and g_5 gives t_6. The id must have an underscore followed by an
            // integer, or the Split index or Convert.ToInt32 throws.
            int groupNumber = Convert.ToInt32(groupId.Split('_')[1]);
            groupNumber = groupNumber == 0 ? groupNumber : groupNumber + 1;
            return "t_" + groupNumber.ToString();
        }

        private static Tag ConvertToTag(Group group, string id, ICollection<Group> values)
        {
            // The "Group " part of the name becomes "Folder " or "Tag ". Only tags get a colour
            // from TagColorPicker; folders and the root get an empty string. The tag takes over
            // the group's own tree item list, which later steps edit.
            var tagCategory = GetTagCategory(group, values);
            return new Tag
            {
                Id = id,
                IsCollapsed = group.IsCollapsed,
                IsHidden = group.IsHidden,
                IsLocked = group.IsLocked,
                IsSOTag = group.IsSOGroup,
                ParentTagID = string.IsNullOrEmpty(group.ParentGroupID) ? string.Empty : ConvertGroupIdToTagId(group.ParentGroupID),
                Name = tagCategory == TagCategory.FOLDER.ToString()
                    ? group.Name.Replace("Group ", "Folder ")
                    : group.Name.Replace("Group ", "Tag "),
                TreeViewItems = group.TreeViewItems,
                TagType = group.GroupType,
                Color = string.IsNullOrEmpty(tagCategory)
                    ? string.Empty
                    : tagCategory.Equals(TagCategory.FOLDER.ToString()) ? string.Empty : TagColorPicker.GetNextColor(),
                TagCategory = tagCategory
            };
        }

        /// <summary>
        /// A group with no parent, the root, gets an empty category. Any other group is a folder if
        /// some group names it as parent, and a tag if none does.
        /// </summary>
        private static string GetTagCategory(Group group, ICollection<Group> values)
        {
            if (!string.IsNullOrEmpty(group.ParentGroupID))
            {
                if (!values.Any(x => x.ParentGroupID != null && x.ParentGroupID.Equals(group.Id)))
                    return TagCategory.TAG.ToString();
                else
                    return TagCategory.FOLDER.ToString();
            }
            return string.Empty;
        }

        private static LinkedList<TreeViewItem> GetTreeViewItems(Dictionary<string, Tag> tags,
             LinkedList<TreeViewItem> treeViewItems, string tagCategory)
        {

            var treeViewItemsToBeDeleted = new List<TreeViewItem>();
            // Entries are changed in place. Plane entries are typed Plane, and g_ ids are shifted
            // to tag ids. An entry's type is taken from its tag's category, and a category that
            // doesn't parse, such as the root's empty one, leaves the type as it was.
            foreach (var item in treeViewItems)
            {
                if (item.ItemId.StartsWith("p_"))
                {
                    item.ItemType = TagCategory.Plane;
                }
                else
                {
                    item.ItemId = item.ItemId.StartsWith("g_") ? ConvertGroupIdToTagId(item.ItemId) : item.ItemId;
                    if (tags.TryGetValue(item.ItemId, out var tag))
                    {
                        if (Enum.TryParse(typeof(TagCategory), tag.TagCategory, out var itemType))
                        {
                            item.ItemType = (TagCategory)itemType;
                        }
                    }
                    else
                    {
                        // Entries naming no existing tag are collected and removed after the loop,
                        // because the list can't change during enumeration.
                        treeViewItemsToBeDeleted.Add(item);
                    }
                }
            }
            foreach (var item in treeViewItemsToBeDeleted)
            {
                treeViewItems.Remove(item);
            }
            return treeViewItems;
        }

        private static LinkedList<TreeViewItem> GetTreeViewItemsUntagged(ConcurrentDictionary<string, ThreeJsPlaneData> planeDataCollection)
        {
            var treeViewItemsForUntagged = new LinkedList<TreeViewItem>();
            // When this runs, the planes tagged t_1 are the SO planes and the planes of the old
            // root group.
            foreach (var item in planeDataCollection.Where(x => x.Value.TagId.Equals("t_1")))
            {
                treeViewItemsForUntagged.AddLast(new TreeViewItem(item.Key, TagCategory.Plane));
            }
            return treeViewItemsForUntagged;
        }

        /// <summary>
        /// Fields that need no conversion are assigned across. A null AutoSplayPoints becomes an
        /// empty collection, and AccessedDate is stored as AccessedDateUTC.
        /// </summary>
        private static void CopyUnchangedModel(SaveProjectModelWithGroup saveModelWithGroups, SaveProjectModel saveProjectModel)
        {
            saveProjectModel.Version = saveModelWithGroups.Version;
            saveProjectModel.ImageData = saveModelWithGroups.ImageData;
            saveProjectModel.Description = saveModelWithGroups.Description;
            saveProjectModel.ProjectSettings = saveModelWithGroups.ProjectSettings;
            saveProjectModel.SPLSettings = saveModelWithGroups.SPLSettings;
            saveProjectModel.ProbesData = saveModelWithGroups.ProbesData;
            saveProjectModel.SplvsDistanceSettings = saveModelWithGroups.SplvsDistanceSettings;
            saveProjectModel.FiltersData = saveModelWithGroups.FiltersData;
            saveProjectModel.AcousticUnitCircuitGroupModel = saveModelWithGroups.AcousticUnitCircuitGroupModel;
            saveProjectModel.ArrayFrames = saveModelWithGroups.ArrayFrames;
            saveProjectModel.ArrayInputsToME = saveModelWithGroups.ArrayInputsToME;
            saveProjectModel.AutoSplayPoints = saveModelWithGroups.AutoSplayPoints ?? [];
            saveProjectModel.PresetAndCircuitGroup = saveModelWithGroups.PresetAndCircuitGroup;
            saveProjectModel.ProjectDetails = saveModelWithGroups.ProjectDetails;
            saveProjectModel.RayShadowing = saveModelWithGroups.RayShadowing;
            saveProjectModel.SystemGroups = saveModelWithGroups.SystemGroups;
            saveProjectModel.SystemGroupsIdLinkedList = saveModelWithGroups.SystemGroupsIdLinkedList;
            saveProjectModel.AccessedDateUTC = saveModelWithGroups.AccessedDate;
        }
    }
}
