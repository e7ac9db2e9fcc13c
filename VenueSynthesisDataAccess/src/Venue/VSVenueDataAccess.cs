#region Using Directives

using Infrastructure;

using PredictionDTO.GCFThreeJS;
using PredictionDTO.Groups;
using PredictionDTO.Interfaces;
using PredictionDTO.RequestsDTO;
using PredictionDTO.SpecialObject;
using PredictionDTO.Tags;
using PredictionDTO.Venue;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using Utilities;

using VenueSynthesisData;

using VenueSynthesisDataAccess.Interfaces.Venue;

using PlaneType = Utilities.PredictionConstants.PlaneType;
#endregion

namespace VenueSynthesisDataAccess.Venue;

/// <summary>
/// In-memory venue store: geometry in GeometryData, and a group tree kept as two maps that must
/// agree. TreeViewItemsRepository maps a group id to its ordered children, and ParentDictionary
/// maps each child id back to its group. Every tree edit below updates both maps together.
/// </summary>
public class VSVenueDataAccess : IVSVenueDataAccess
{
    #region Private Members
    private readonly IVenueData _venueData;
    #endregion

    public string GetNextTagId()
    {
        var idList = _venueData.GeometryData.Tags.Keys.ToArray();
        return GetNextId(idList, "t_");
    }

    public int GetLastPlaneIndex()
    {
        var idList = _venueData.GeometryData.PlaneDataCollection.Keys.ToArray();
        return GetLastIdWithNoSeparator(idList, 1);
    }

    public int GetLastVertexIndex()
    {
        var idList = _venueData.GeometryData.Vertices.Keys.ToArray();
        return GetLastIdWithNoSeparator(idList, 1);
    }

    public int GetLastBalconySplObjIndex()
    {
        var idList = _venueData.GeometryData.BalconySO.Keys.ToArray();
        return GetLastId(idList);
    }

    public int GetLastNormalSplObjIndex()
    {
        var idList = _venueData.GeometryData.NormalSO.Keys.ToArray();
        return GetLastId(idList);
    }

    public int GetLastRevolutionSplObjIndex()
    {
        var idList = _venueData.GeometryData.RevolutionSO.Keys.ToArray();
        return GetLastId(idList);
    }

    public int GetLastBalconyEdgeId(string key)
    {
        var lastId = 0;
        if (_venueData.GeometryData.BalconySO.TryGetValue(key, out var balcony))
        {
            var idList = balcony.Edges.Keys.ToArray();
            lastId = GetLastId(idList);
        }
        return lastId;
    }

    public int GetLastNormalEdgeId(string key)
    {
        var lastId = 0;
        if (_venueData.GeometryData.NormalSO.TryGetValue(key, out var normal))
        {
            var idList = normal.Edges.Keys.ToArray();
            lastId = GetLastId(idList);
        }
        return lastId;
    }

    public int GetLastRevolutionEdgeId(string key)
    {
        var lastId = 0;
        if (_venueData.GeometryData.RevolutionSO.TryGetValue(key, out var revolution))
        {
            var idList = revolution.Edges.Keys.ToArray();
            lastId = GetLastId(idList);
        }
        return lastId;
    }

    public string GetNextVenueDrawingId()
    {
        var idList = _venueData.GeometryData.VenueDrawings.Keys.ToArray();
        return GetNextId(idList, "vd_");
    }

    public int GetLastVenueDrawingIndex()
    {
        var idList = _venueData.GeometryData.VenueDrawings.Keys.ToArray();
        return GetLastId(idList);
    }

    private int GetLastId(string[] list)
    {
        var lastId = 0;
        if (list.Length > 0)
        {
            // Ids are ordered by their padded numeric form, so "x_10" sorts after "x_9" rather
            // than before "x_2".
            var lastSortedId = list.OrderBy(x => HelperMethods.PadNumbers(x)).Last();
            // The number is the text after the first underscore. For "bso_12" this gives 12. If
            // that text is not a number, the result is 0.
            _ = int.TryParse(lastSortedId.Split('_')[1], out lastId);
        }
        return lastId;
    }


    /// <summary>
    /// Ids have no separator, so the first spanCount characters are dropped before parsing. With
    /// spanCount 1, "p17" gives 17. An id that does not parse counts as 0, and the result is the
    /// maximum rather than the last in sort order.
    /// </summary>
    public int GetLastIdWithNoSeparator(string[] list, int spanCount)
    {
        if (list.Length > 0)
        {
            var lastId = list.Select(item => int.TryParse(item.AsSpan(spanCount), out var lastNo) ? lastNo : 0).Max();
            return lastId;
        }
        return 0;
    }

    private string GetNextId(string[] list, string prefix)
    {
        if (list.Length > 0)
        {
            // The highest-numbered existing id is taken, so the new id is one past it even if
            // lower numbers have gaps. For example, {"t_2","t_9"} gives "t_10".
            var lastId = list.OrderBy(x => HelperMethods.PadNumbers(x)).Last();
            return GetIncrementedID(lastId, prefix);
        }
        // An empty collection starts numbering at 1.
        return $"{prefix}{1}";
    }

    private string GetIncrementedID(string Id, string prefix)
    {
        // Only the part after the first underscore is parsed, so the prefix passed in need not
        // match the old one. An unparsable number becomes 0 and the next id is prefix + "1".
        _ = int.TryParse(Id.Split('_')[1], out var number);
        number += 1;
        return $"{prefix}{number}";
    }

    public Dictionary<string, LinkedList<TreeViewItem>> GetTreeViewItemsRepository()
    {
        // Returns a new dictionary, but the LinkedList values are the same instances held in the
        // store.
        return _venueData.TreeViewItemsRepository.ToDictionary(tkey => tkey.Key, tval => tval.Value);
    }

    public LinkedList<TreeViewItem> GetTreeViewItemByGroupId(string groupId)
    {
        _venueData.TreeViewItemsRepository.TryGetValue(groupId, out var treeViewItems);
        return treeViewItems;
    }

    public void SetTreeViewItemsRepository(Dictionary<string, LinkedList<TreeViewItem>> orderedVenueTreeViewItems)
    {
        // A null input leaves an empty tree. ParentDictionary is then rebuilt so both maps
        // describe the same tree.
        _venueData.TreeViewItemsRepository = orderedVenueTreeViewItems != null ? new ConcurrentDictionary<string, LinkedList<TreeViewItem>>(orderedVenueTreeViewItems) : [];
        CreateParentDictionary();
    }

    private void CreateParentDictionary()
    {
        // The reverse map is rebuilt from scratch. If an item appears under two groups, the group
        // enumerated last wins.
        _venueData.ParentDictionary.Clear();
        foreach (var keyValue in _venueData.TreeViewItemsRepository)
        {
            foreach (var item in keyValue.Value)
            {
                _venueData.ParentDictionary[item.ItemId] = keyValue.Key;
            }
        }
    }

    public void ClearTreeViewItemsRepository()
    {
        _venueData.TreeViewItemsRepository.Clear();
        _venueData.ParentDictionary.Clear();
    }

    public void AddMasterTagTreeViewItem()
    {
        // "t_0" is the root group of the tree. Adding it a second time is logged and has no other
        // effect.
        if (!this._venueData.TreeViewItemsRepository.ContainsKey("t_0"))
        {
            this._venueData.TreeViewItemsRepository["t_0"] = [];
        }
        else
        {
            PredictionLogger.Error("Master Tree View Item already present");
        }
    }

    public void AddUntaggedTagTreeViewItem()
    {
        // "t_1" is the group that orphaned items are moved into when their tag is deleted.
        if (!this._venueData.TreeViewItemsRepository.ContainsKey("t_1"))
        {
            this._venueData.TreeViewItemsRepository["t_1"] = [];
        }
    }

    public void AddPlaneToTreeView(string parentGroupId, string planeId)
    {
        // The indexer throws if parentGroupId has no tree entry yet. Callers must create the group
        // first.
        var node = this._venueData.TreeViewItemsRepository[parentGroupId].AddLast(new TreeViewItem(planeId, TagCategory.Plane));
        if (node != null)
        {
            this._venueData.ParentDictionary[planeId] = parentGroupId;
        }
    }

    public void AddSpecialGeometryInTreeView(string parentGroupId, string specialGeometryId)
    {
        var node = this._venueData.TreeViewItemsRepository[parentGroupId].AddLast(new TreeViewItem(specialGeometryId, TagCategory.SpecialGeometry));
        if (node != null)
        {
            this._venueData.ParentDictionary[specialGeometryId] = parentGroupId;
        }
    }

    public void MoveSpecialGeometry(string specialGeometryId, string newParentGroupId)
    {
        // The old node is removed from its current group before the item is appended to the new
        // one. Without this, the item would be listed twice.
        if (this._venueData.ParentDictionary.TryGetValue(specialGeometryId, out string currentParentGroupId)
            && this._venueData.TreeViewItemsRepository[currentParentGroupId].Remove(this._venueData.TreeViewItemsRepository[currentParentGroupId].FirstOrDefault(t => t.ItemId == specialGeometryId)))
        {
            _ = this._venueData.ParentDictionary.TryRemove(specialGeometryId, out string temp);
        }
        // This runs even when the item had no recorded parent, so it also works as a plain add.
        var node = this._venueData.TreeViewItemsRepository[newParentGroupId].AddLast(new TreeViewItem(specialGeometryId, TagCategory.SpecialGeometry));
        if (node != null)
        {
            this._venueData.ParentDictionary[specialGeometryId] = newParentGroupId;
        }
    }

    public void DeleteSpecialGeometryInTreeView(string specialGeometryId)
    {
        if (this._venueData.ParentDictionary.TryGetValue(specialGeometryId, out string currentParentGroupId)
            && this._venueData.TreeViewItemsRepository[currentParentGroupId].Remove(this._venueData.TreeViewItemsRepository[currentParentGroupId].FirstOrDefault(t => t.ItemId == specialGeometryId)))
        {
            _ = this._venueData.ParentDictionary.TryRemove(specialGeometryId, out string temp);
        }
    }
    public bool DeletePlane(string planeId)
    {
        // This returns false when the plane is not present in the tree. It does not touch
        // PlaneDataCollection.
        if (this._venueData.ParentDictionary.TryGetValue(planeId, out string parentGroupId)
           && this._venueData.TreeViewItemsRepository.TryGetValue(parentGroupId, out var children))
        {
            var tvItem = children.FirstOrDefault(t => t.ItemId == planeId);
            if (tvItem != null)
            {
                _ = children.Remove(tvItem);
                _ = this._venueData.ParentDictionary.TryRemove(planeId, out string temp);
                return true;
            }
        }
        return false;
    }

    public void AddGroup(string parentGroupId, string tagId)
    {
        // A missing parent group is created as an empty list here, so it appears in the tree but
        // has no parent entry of its own.
        if (!this._venueData.TreeViewItemsRepository.ContainsKey(parentGroupId))
        {
            this._venueData.TreeViewItemsRepository[parentGroupId] = [];
        }
        var node = this._venueData.TreeViewItemsRepository[parentGroupId].AddLast(new TreeViewItem(tagId, TagCategory.FOLDER));
        if (node != null)
        {
            // Each group gets its own child list. An existing list is kept, so adding a group that
            // is already known does not lose its children.
            if (!this._venueData.TreeViewItemsRepository.ContainsKey(tagId))
            {
                this._venueData.TreeViewItemsRepository[tagId] = [];
            }

            this._venueData.ParentDictionary[tagId] = parentGroupId;
        }
    }

    public void AddTagToTreeView(string parentGroupId, string tagId, TagCategory tagCategory)
    {
        if (!this._venueData.TreeViewItemsRepository.ContainsKey(parentGroupId))
        {
            this._venueData.TreeViewItemsRepository[parentGroupId] = [];
        }
        var node = this._venueData.TreeViewItemsRepository[parentGroupId].AddLast(new TreeViewItem(tagId, tagCategory));
        if (node != null)
        {
            if (!this._venueData.TreeViewItemsRepository.ContainsKey(tagId))
            {
                this._venueData.TreeViewItemsRepository[tagId] = [];
            }

            this._venueData.ParentDictionary[tagId] = parentGroupId;
        }
    }

    public void DeleteTag(string tagId)
    {
        if (this._venueData.ParentDictionary.TryGetValue(tagId, out string parentGroupId))
        {
            // Descendants are removed first. The group's own node is then taken out of its
            // parent's list.
            this.RemoveNestedTag(tagId);
            _ = this._venueData.TreeViewItemsRepository[parentGroupId].Remove(this._venueData.TreeViewItemsRepository[parentGroupId].FirstOrDefault(t => t.ItemId == tagId));
        }
    }

    private void RemoveNestedTag(string tagId)
    {
        // Non-group children lose only their parent entry. Their geometry records are left in
        // place.
        foreach (var viewItem in this._venueData.TreeViewItemsRepository[tagId])
        {
            if (viewItem.ItemType == TagCategory.FOLDER)
            {
                this.RemoveNestedTag(viewItem.ItemId);
            }
            else
            {
                _ = this._venueData.ParentDictionary.TryRemove(viewItem.ItemId, out string temp);
            }
        }
        _ = this._venueData.ParentDictionary.TryRemove(tagId, out string _);
        _ = this._venueData.TreeViewItemsRepository.TryRemove(tagId, out LinkedList<TreeViewItem> _);
    }

    public void UnGroup(IList<string> groupIds, IList<string> planeIds)
    {
        if (groupIds != null && groupIds.Any())
        {
            foreach (var groupId in groupIds)
            {
                // The group's children are spliced in right after the group node, in their
                // original order. Each AddAfter advances the insertion point. The emptied group
                // stays in its parent list.
                var groupParentId = this._venueData.ParentDictionary[groupId];
                LinkedListNode<TreeViewItem> treeViewItemNode = this._venueData.TreeViewItemsRepository[groupParentId].First;
                while (treeViewItemNode != null && treeViewItemNode.Value.ItemId != groupId)
                {
                    treeViewItemNode = treeViewItemNode.Next;
                }

                foreach (var item in this._venueData.TreeViewItemsRepository[groupId])
                {
                    treeViewItemNode = this._venueData.TreeViewItemsRepository[groupParentId].AddAfter(treeViewItemNode, item);
                    this._venueData.ParentDictionary[item.ItemId] = groupParentId;
                }
                this._venueData.TreeViewItemsRepository[groupId].Clear();
            }
        }
        if (planeIds != null && planeIds.Any())
        {
            // All planes are assumed to share the group of planeIds[0]. They are lifted one level,
            // to that group's parent, and placed directly after the group node.
            var modelGroupId = this._venueData.ParentDictionary[planeIds[0]];
            var newParentToModel = this._venueData.ParentDictionary[modelGroupId];
            LinkedListNode<TreeViewItem> treeViewItemNode = this._venueData.TreeViewItemsRepository[this._venueData.ParentDictionary[modelGroupId]].First;
            while (treeViewItemNode != null && treeViewItemNode.Value.ItemId != modelGroupId)
            {
                treeViewItemNode = treeViewItemNode.Next;
            }

            foreach (var planeId in planeIds)
            {
                var item = this._venueData.TreeViewItemsRepository[modelGroupId].FirstOrDefault(t => t.ItemId == planeId);
                treeViewItemNode = this._venueData.TreeViewItemsRepository[newParentToModel].AddAfter(treeViewItemNode, item);
                _ = this._venueData.TreeViewItemsRepository[modelGroupId].Remove(item);
                this._venueData.ParentDictionary[planeId] = newParentToModel;
            }
        }
    }

    public bool MoveTreeViewItems(MoveTreeViewItemsRequestModel moveTreeViewItemsRequestModel)
    {
        return this.MoveTreeViewItems(moveTreeViewItemsRequestModel.ItemsToMove, moveTreeViewItemsRequestModel.AddBeforeItem, moveTreeViewItemsRequestModel.NewParentGroup?.TagId);
    }

    public bool MoveTreeViewItems(IList<string> itemsToMove, string addBeforeItemId, string newParentGroup = "")
    {
        if (itemsToMove?.Any() != true)
        {
            return false;
        }
        try
        {
            LinkedListNode<TreeViewItem> addBeforeNode = null;
            bool updateRequired = true;
            // The source group is read from the first item only. Later items are looked up one by
            // one in the loop below.
            string sourceParentGroupId = this._venueData.ParentDictionary[itemsToMove[0]];
            // With no target group given, the items are reordered within their current group. The
            // tag or plane parent fields are then left unchanged.
            if (string.IsNullOrEmpty(newParentGroup))
            {
                updateRequired = false;
                newParentGroup = sourceParentGroupId;
            }
            var itemToAdd = this._venueData.TreeViewItemsRepository[sourceParentGroupId].FirstOrDefault(t => t.ItemId == itemsToMove[0]);
            // The first item is removed only after the target group is confirmed. If the target
            // does not exist, nothing moves and the method returns false.
            if (itemToAdd != null && this._venueData.TreeViewItemsRepository.TryGetValue(newParentGroup, out var itemsRepositoryForParent)
                && this._venueData.TreeViewItemsRepository[sourceParentGroupId].Remove(itemToAdd))
            {
                if (string.IsNullOrEmpty(addBeforeItemId))
                {
                    addBeforeNode = itemsRepositoryForParent.AddLast(itemToAdd);
                }
                else
                {
                    var nextNodeOfAddBeforeNode = itemsRepositoryForParent.First;
                    while (nextNodeOfAddBeforeNode != null && nextNodeOfAddBeforeNode.Value.ItemId != addBeforeItemId)
                    {
                        nextNodeOfAddBeforeNode = nextNodeOfAddBeforeNode.Next;
                    }

                    // If the anchor item is not in the target group, the item goes to the end.
                    if (nextNodeOfAddBeforeNode == null)
                    {
                        addBeforeNode = itemsRepositoryForParent.AddLast(itemToAdd);
                    }
                    else
                    {
                        addBeforeNode = itemsRepositoryForParent.AddBefore(nextNodeOfAddBeforeNode, itemToAdd);
                    }
                }
                this._venueData.ParentDictionary[itemsToMove[0]] = newParentGroup;
                if (itemsToMove.Count > 1)
                {
                    // The remaining items follow the first one in request order, each inserted
                    // after the previous one.
                    for (int i = 1; i < itemsToMove.Count; i++)
                    {
                        var sourceParentGroup = this._venueData.TreeViewItemsRepository[this._venueData.ParentDictionary[itemsToMove[i]]];
                        var item = sourceParentGroup.FirstOrDefault(t => t.ItemId == itemsToMove[i]);
                        _ = sourceParentGroup.Remove(item);
                        addBeforeNode = itemsRepositoryForParent.AddAfter(addBeforeNode, item);
                        this._venueData.ParentDictionary[itemsToMove[i]] = newParentGroup;
                    }
                }
                if (updateRequired)
                {
                    this.UpdateParentGroup(newParentGroup, itemsToMove);
                }
                return true;
            }
        }
        catch (Exception ex)
        {
            // Any failure is logged and reported as false, so a move may be left partly applied.
            PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
        }
        return false;
    }

    private void UpdateParentGroup(string newParentGroup, IList<string> itemsToMove)
    {
        // Ids starting with "t_" are groups and update Tag.ParentTagID. All other ids are treated
        // as planes and update TagId.
        var result = itemsToMove.GroupBy(t => t.StartsWith("t_"));
        foreach (var item in result)
        {
            if (item.Key)
            {
                var tags = this._venueData.GeometryData.Tags.Where(t => item.Contains(t.Key));
                foreach (var tag in tags)
                {
                    tag.Value.ParentTagID = newParentGroup;
                }
            }
            else
            {
                foreach (var id in item)
                {
                    if (this._venueData.GeometryData.PlaneDataCollection.TryGetValue(id, out var planeData))
                    {
                        planeData.TagId = newParentGroup;
                    }
                }
            }
        }
    }

    public void AddBlockInTreeView(string parentGroupId, string blockId)
    {
        var node = this._venueData.TreeViewItemsRepository[parentGroupId].AddLast(new TreeViewItem(blockId, TagCategory.Block));
        if (node != null)
        {
            this._venueData.ParentDictionary[blockId] = parentGroupId;
        }
    }

    public void MoveBlock(string blockId, string newParentGroupId)
    {
        if (this._venueData.ParentDictionary.TryGetValue(blockId, out string currentParentGroupId)
            && this._venueData.TreeViewItemsRepository[currentParentGroupId].Remove(this._venueData.TreeViewItemsRepository[currentParentGroupId].FirstOrDefault(t => t.ItemId == blockId)))
        {
            _ = this._venueData.ParentDictionary.TryRemove(blockId, out string temp);
        }
        var node = this._venueData.TreeViewItemsRepository[newParentGroupId].AddLast(new TreeViewItem(blockId, TagCategory.Block));
        if (node != null)
        {
            this._venueData.ParentDictionary[blockId] = newParentGroupId;
        }
    }

    public void DeleteBlockInTreeView(string blockId)
    {
        if (this._venueData.ParentDictionary.TryGetValue(blockId, out string currentParentGroupId)
            && this._venueData.TreeViewItemsRepository[currentParentGroupId].Remove(this._venueData.TreeViewItemsRepository[currentParentGroupId].FirstOrDefault(t => t.ItemId == blockId)))
        {
            _ = this._venueData.ParentDictionary.TryRemove(blockId, out string temp);
        }
    }

    public Dictionary<string, Block> GetBlocksClone()
    {
        var result = new Dictionary<string, Block>();
        foreach (var block in _venueData.GeometryData.Blocks)
        {
            // Blocks are cloned, so changes made by the caller do not reach the store.
            result.Add(block.Key, (Block)block.Value.Clone());
        }
        return result;
    }

    public void ClearBlocks()
    {
        _venueData.GeometryData.Blocks.Clear();
    }

    public void AddBlock(Block block)
    {
        // A duplicate block id is ignored, so the tree never gets a second node for it.
        if (!_venueData.GeometryData.Blocks.ContainsKey(block.Id!))
        {
            _venueData.GeometryData.Blocks.Add(block.Id, block);
            AddBlockInTreeView(block.TagId!, block.Id!);
        }
    }

    public void DeleteBlock(string blockId)
    {
        if (_venueData.GeometryData.Blocks.ContainsKey(blockId))
        {
            _venueData.GeometryData.Blocks.Remove(blockId);
            DeleteBlockInTreeView(blockId);
        }
    }

    public void HideBlock(string blockId, bool value)
    {
        if (_venueData.GeometryData.Blocks.TryGetValue(blockId, out var block))
        {
            block.IsHidden = value;
        }
    }

    public Block? GetBlock(string blockId)
    {
        _venueData.GeometryData.Blocks.TryGetValue(blockId, out var block);
        return block;
    }

    public Dictionary<string, Block> GetBlocks(List<string> blockIds)
    {
        var result = new Dictionary<string, Block>();
        foreach (var blockId in blockIds)
        {
            if (_venueData.GeometryData.Blocks.TryGetValue(blockId, out var block))
            {
                result.Add(blockId, block);
            }
        }
        return result;
    }

    public IEnumerable<Block> GetBlockByTagId(string tagId)
    {
        return _venueData.GeometryData.Blocks.Values.Where(x => x.TagId == tagId);
    }

    public List<string> GetBlockIdsByTagIds(List<string> tagIds)
    {
        List<string> blockIds = _venueData.GeometryData.Blocks.Values.Where(x => tagIds.Contains(x.TagId!)).Select(x => x.Id!).ToList();
        return blockIds;
    }

    public List<string?> GetTagIdsByBlockIds(IEnumerable<string> blockIds)
    {
        HashSet<string?> tagIds = [];
        foreach (var id in blockIds)
        {
            if (_venueData.GeometryData.Blocks.TryGetValue(id, out var block))
            {
                tagIds.Add(block.TagId);
            }
        }
        return tagIds.ToList();
    }

    public int GetNextBlockIndex()
    {
        int number = 1;
        if (_venueData.GeometryData.Blocks.Count > 0)
        {
            // The next index is one past the highest-numbered block id. An empty store gives 1.
            var lastId = _venueData.GeometryData.Blocks.Keys.OrderBy(x => HelperMethods.PadNumbers(x)).Last();
            GetIncrementedIdIndex(lastId, out number);
        }
        return number;
    }

    private void GetIncrementedIdIndex(string Id, out int number)
    {
        _ = int.TryParse(Id.Split('_')[1], out number);
        number += 1;
    }

    public void TransformBlock(Block block)
    {
        if (_venueData.GeometryData.Blocks.TryGetValue(block.Id, out var blockInRepo))
        {
            blockInRepo.X = block.X;
            blockInRepo.Y = block.Y;
            blockInRepo.Z = block.Z;
            blockInRepo.HAngle = block.HAngle;
            blockInRepo.VAngle = block.VAngle;
            blockInRepo.RAngle = block.RAngle;
        }
    }

    public void AddBlocksCopy(Dictionary<string, Block> blocks)
    {
        foreach (var block in blocks)
        {
            _venueData.GeometryData.Blocks.Add(block.Key, (Block)block.Value.Clone());
            AddBlockInTreeView(block.Value.TagId!, block.Key);
        }
    }

    public Block GetClonedBlock(string blockId)
    {
        _venueData.GeometryData.Blocks.TryGetValue(blockId, out var blockInRepo);
        // This throws if the block id is missing, because Clone is called on null.
        return (Block)blockInRepo.Clone();
    }

    public void HandleDegeneratePlanes(List<string> planeIds, ThreeJs? threeJs)
    {
        // Every plane in threeJs is updated. Listed planes are marked degenerate and unmapped, and
        // all others have the degenerate flag cleared.
        foreach (var planeData in threeJs.PlaneDataCollection)
        {
            if (planeIds.Contains(planeData.Key))
            {
                planeData.Value.Type = (int)PlaneType.Architectural;
                planeData.Value.IsMapped = 0;
                planeData.Value.IsDegenarate = 1;
                planeData.Value.ListeningHeightType = string.Empty;
            }
            else
            {
                planeData.Value.IsDegenarate = 0;
            }
        }
    }

    public List<string> GetDegeneratedPlaneIds()
    {
        return _venueData.DegeneratedPlaneIds;
    }

    public void ClearDegeratedPlaneIds()
    {
        _venueData.DegeneratedPlaneIds.Clear();
    }

    public void AddDegeneratedPlaneIds(IEnumerable<string> planeIds)
    {
        if (planeIds.Any())
        {
            _venueData.DegeneratedPlaneIds.AddRange(planeIds);
        }
    }

    public void HandleDegenerateResponse(List<string> planeIds, ref string statusMessageToFe, string eventName, ThreeJs threeJs)
    {
        // eventName must have at least three dot-separated parts. The third part selects the
        // display title.
        if (PredictionConstants.EventTypeDisplayNames.TryGetValue(eventName.Split('.')[2], out string? title))
        {
            statusMessageToFe = title + " partially successful. Please check the Global Error tray for more details";
        }
        HandleDegeneratePlanes(planeIds, threeJs);
    }

    public List<string> ResetDegeneratePlanes(ThreeJs threeJs)
    {
        var planeIdsToRemove = new List<string>();
        foreach (var threeJsPlaneData in threeJs.PlaneDataCollection)
        {
            // Only planes present in threeJs are reset and removed from the stored list. Stored
            // ids not found there stay.
            if (_venueData.DegeneratedPlaneIds.Contains(threeJsPlaneData.Key))
            {
                threeJsPlaneData.Value.IsDegenarate = 0;
                planeIdsToRemove.Add(threeJsPlaneData.Key);
            }
        }
        //update memory
        _venueData.DegeneratedPlaneIds.RemoveAll(x => planeIdsToRemove.Contains(x));
        return planeIdsToRemove;
    }

    public void UpdateDegenaratedPlaneIds(List<string> planeIds)
    {
        foreach (var id in planeIds)
        {
            // This adds ids without duplicates, unlike AddDegeneratedPlaneIds, which appends all
            // of them.
            if (!_venueData.DegeneratedPlaneIds.Contains(id))
            {
                _venueData.DegeneratedPlaneIds.Add(id);
            }
        }
    }

    public VSVenueDataAccess(IVenueData venueData)
    {
        _venueData = venueData;
    }

    public ThreeJs DeletePlanes(List<string> planeIds)
    {
        var vertices = new List<string>();
        var response = new ThreeJs();
        foreach (var planeId in planeIds)
        {
            // A plane's drawing is removed along with it, and its tree node is dropped too.
            if (_venueData.GeometryData.PlaneDataCollection.Remove(planeId, out var plane))
            {
                if (plane.VenueDrawingId != null)
                {
                    _venueData.GeometryData.VenueDrawings.Remove(plane.VenueDrawingId, out _);
                }
                DeletePlane(planeId);
                response.PlaneDataCollection[plane.Id] = plane;
                vertices.AddRange(plane.Value);
            }
        }
        // Vertices are deleted only after all planes are gone, so a vertex shared by two deleted
        // planes is not kept alive by the other one.
        var deletedVertices = DeleteVertices(vertices);
        response.DeletedVertices.AddRange(deletedVertices);
        return response;
    }

    public List<string> DeleteVertices(List<string> vertices)
    {
        var response = new List<string>();
        // A vertex survives if any remaining plane still references it.
        var availableVerticesAcrossPlanes = new HashSet<string>(_venueData.GeometryData.PlaneDataCollection.Values.SelectMany(plane => plane.Value));
        foreach (var vertex in vertices)
        {
            if (!availableVerticesAcrossPlanes.Contains(vertex))
            {
                _venueData.GeometryData.Vertices.Remove(vertex, out _);
                response.Add(vertex);
            }
        }
        return response;
    }

    public string GetPlaneType(int type)
    {
        var planeTypeConstant = (PlaneType)type;
        return planeTypeConstant.GetEnumDescription();
    }

    private int GetPlaneType(string propertyValue)
    {
        var planeTypeConstant = propertyValue.GetValueFromDescription<PlaneType>();
        return (int)planeTypeConstant;
    }

    public List<string>? GetVertices(string planeId)
    {
        var result = new List<string>();
        if (_venueData.GeometryData.PlaneDataCollection.TryGetValue(planeId, out var plane))
        {
            result.AddRange(plane.Value);
        }
        else
        {
            PredictionLogger.Error($"In GetVertices, Missing Plane ID: {planeId}");
        }
        return result;
    }

    public void HidePlanes(IEnumerable<string> planeIds, bool value)
    {
        // These run in parallel, so each iteration must only touch its own plane.
        _ = Parallel.ForEach(planeIds, planeId =>
         {
             if (_venueData.GeometryData.PlaneDataCollection.TryGetValue(planeId, out var plane))
             {
                 plane.IsHidden = value;
             }
             else
             {
                 PredictionLogger.Error($"In Hide Planes, Missing Plane ID: {planeId}");
             }
         });
    }

    public void ReversePlanes(List<string> planeIds)
    {
        _ = Parallel.ForEach(planeIds, planeId =>
        {
            if (_venueData.GeometryData.PlaneDataCollection.TryGetValue(planeId, out var plane))
            {
                // Both normal directions are flipped together, so they stay consistent.
                plane.NormalDirValue *= -1;
                plane.ACENormalDirValue *= -1;
            }
            else
            {
                PredictionLogger.Error($"In reverse Planes, Missing Plane ID: {planeId}");
            }
        });
    }

    public void UpdateBasicProperties(string assetId, string propertyId, string propertyValue)
    {
        if (this._venueData.GeometryData.PlaneDataCollection.TryGetValue(assetId, out var plane))
        {
            VenueDrawingDTO planeInVenueDrawings = null;
            if (!string.IsNullOrEmpty(plane.VenueDrawingId))
            {
                this._venueData.GeometryData.VenueDrawings.TryGetValue(plane.VenueDrawingId, out planeInVenueDrawings);
            }
            switch (propertyId)
            {
                case "planeType":
                    var planeType = this.GetPlaneType(propertyValue);
                    // The same path as bulk updates is used, so the VenueDrawing and zero-type
                    // rules apply here too.
                    this.UpdatePlaneType([assetId], planeType);
                    break;
                case "ListeningHeight":
                    this.UpdateListeningHeight(propertyValue, plane);
                    break;
                case "includeInMapping":
                    this.UpdateIncludeInMapping(propertyValue, plane);
                    break;
                case "isSolid":
                    UpdateIsSolid(propertyValue, plane);
                    break;
                case "imageInvertColors":
                    if (planeInVenueDrawings != null)
                    {
                        planeInVenueDrawings.ImageInvertColors = Convert.ToBoolean(propertyValue);
                    }
                    break;
                case "imageOpacity":
                    if (planeInVenueDrawings != null)
                    {
                        planeInVenueDrawings.ImageOpacity = Convert.ToInt32(propertyValue);
                    }
                    break;
                case "tagName":
                case "tagImageName":
                    // Changing the tag name moves the plane into the group named by propertyValue.
                    this.MoveTreeViewItems([assetId], string.Empty, propertyValue);
                    break;
                case "HAngle":
                    plane.HAngle = Convert.ToDouble(propertyValue);
                    break;
                default:
                    break;
            }
        }
    }

    public ThreeJsVertex GetVertexDetails(string vertexId)
    {
        ThreeJsVertex clonedVertex = null;
        if (_venueData.GeometryData.Vertices.TryGetValue(vertexId, out var vertex))
        {
            clonedVertex = (ThreeJsVertex)vertex.Clone();
        }
        else
        {
            PredictionLogger.Error($"In Get Vertex details, Missing Vertex ID: {vertexId}");
        }
        return clonedVertex;
    }

    public ThreeJsPlaneData GetPlaneDetails(string planeId)
    {
        ThreeJsPlaneData clonedPlane = null;
        if (_venueData.GeometryData.PlaneDataCollection.TryGetValue(planeId, out var plane))
        {
            clonedPlane = (ThreeJsPlaneData)plane.Clone();
        }
        else
        {
            PredictionLogger.Error($"In GetPlaneDetails, Missing Plane ID: {planeId}");
        }
        return clonedPlane;
    }

    public ThreeJs GetThreeJsData(IEnumerable<string> planeIds, bool ordering)
    {
        var result = new ThreeJs();
        if (ordering)
        {
            // Ordering uses padded numbers, so "p10" comes after "p9".
            planeIds = planeIds.OrderBy(x => HelperMethods.PadNumbers(x)).ToList();
        }
        foreach (var planeId in planeIds)
        {
            if (_venueData.GeometryData.PlaneDataCollection.TryGetValue(planeId, out ThreeJsPlaneData plane))
            {
                result.PlaneDataCollection[plane.Id] = plane;

                //construct planes and vertices
                foreach (var vertexId in plane.Value)
                {
                    // A shared vertex is added only once.
                    if (!result.Vertices.ContainsKey(vertexId) && _venueData.GeometryData.Vertices.TryGetValue(vertexId, out var vertex))
                    {
                        result.Vertices[vertexId] = vertex;
                    }
                }

                //venue drawing
                if (plane.Type == (int)PlaneType.Image && _venueData.GeometryData.VenueDrawings.TryGetValue(plane.VenueDrawingId, out var venueDrawing))
                {
                    result.VenueDrawings[venueDrawing.VenueDrawingId] = venueDrawing;
                }
            }
        }
        //add all the tags
        foreach (var tag in _venueData.GeometryData.Tags)
        {
            result.Tags[tag.Key] = tag.Value;
        }
        result.ObjectIds = GetObjectIds();
        // The assembled result is cloned so callers do not share the stored objects.
        return (ThreeJs)result.Clone();
    }

    public ThreeJs GetThreeJsForTransform(TransformGeometryDto transformGeometryDto, Transform transform)
    {
        var result = new ThreeJs();
        //sp
        foreach (var geometry in transformGeometryDto.SpecialGeometry)
        {
            result.SpecialGeometry[geometry.Key] = (SpecialGeometry)geometry.Value.Clone();
        }

        //plane
        foreach (var planeFromFe in transformGeometryDto.PlaneDataCollection)
        {
            if (_venueData.GeometryData.PlaneDataCollection.TryGetValue(planeFromFe.Key, out var planeInRepo))
            {
                var plane = GetUpdatedPlaneDataClone(planeFromFe, planeInRepo, transform);
                result.PlaneDataCollection[planeFromFe.Key] = plane;
            }
        }

        //vertices
        foreach (var vertex in transformGeometryDto.Vertices)
        {
            result.Vertices[vertex.Key] = vertex.Value;
        }
        foreach (var blockFromFe in transformGeometryDto.Blocks)
        {
            if (_venueData.GeometryData.Blocks.TryGetValue(blockFromFe.Key, out var blockInRepo))
            {
                var block = GetUpdatedBlockDataClone(blockFromFe, blockInRepo);
                result.Blocks[blockFromFe.Key] = block;
            }
        }
        return result;
    }

    private static Block GetUpdatedBlockDataClone(KeyValuePair<string, TransformBlock> blockFromFe, Block blockInRepo)
    {
        var block = (Block)blockInRepo.Clone();
        block.X = blockFromFe.Value.X;
        block.Y = blockFromFe.Value.Y;
        block.Z = blockFromFe.Value.Z;
        block.HAngle = blockFromFe.Value.HAngle;
        block.VAngle = blockFromFe.Value.VAngle;
        block.RAngle = blockFromFe.Value.RAngle;
        return block;
    }

    private static ThreeJsPlaneData GetUpdatedPlaneDataClone(KeyValuePair<string, TranformPlane> planeFromFe, ThreeJsPlaneData planeInRepo, Transform transform)
    {
        var plane = (ThreeJsPlaneData)planeInRepo.Clone();
        if (transform == Transform.Move)
        {
            // For a translation, the returned clone has its normal direction reset to 0. The
            // stored plane is not changed.
            plane.NormalDirValue = 0;
        }
        // Only planes linked to a drawing take angles and position from the request.
        if (!string.IsNullOrEmpty(planeInRepo.VenueDrawingId))
        {
            plane.HAngle = planeFromFe.Value.HAngle;
            plane.VAngle = planeFromFe.Value.VAngle;
            plane.RAngle = planeFromFe.Value.RAngle;
            plane.Position = planeFromFe.Value.Position;
        }
        return plane;
    }

    public void UpdateBulkPlaneProperty(List<string> assetIds, string propertyId, string propertyValue)
    {
        switch (propertyId)
        {
            case "planeType":
                var planeType = GetPlaneType(propertyValue);
                UpdatePlaneType(assetIds, planeType);
                break;
            case "ListeningHeight":
                UpdateListeningHeight(propertyValue, assetIds);
                break;
            case "includeInMapping":
                UpdateIncludeInMapping(propertyValue, assetIds);
                break;
            case "isSolid":
                UpdateIsSolid(propertyValue, assetIds);
                break;
            case "tagName":
            case "tagImageName":
                this.MoveTreeViewItems(assetIds, string.Empty, propertyValue);
                break;
            default:
                PredictionLogger.Error("Not a bulk plane property");
                break;
        }
    }

    public bool AreAllPlanesFromSameGroup(List<string> planeIdsAndGroupIds, string groupId)
    {
        bool sameGroupStatus = true;
        // Only ids starting with "p" are treated as planes, so groups in the list are ignored.
        var selectedPlaneIds = planeIdsAndGroupIds.Where(x => x.StartsWith("p")).ToList();
        // A selection with no planes yields true.
        var availablePlaneIdsInGroup = _venueData.GeometryData.PlaneDataCollection.Where(x => x.Value.TagId.Equals(groupId)).Select(x => x.Key).ToList();
        if (selectedPlaneIds.Except(availablePlaneIdsInGroup).Any())
        {
            sameGroupStatus = false;
        }
        return sameGroupStatus;
    }

    public string GetPlaneTypeInfo(List<string> planeIds, ref string listeningHeight, out List<ThreeJsPlaneData> planesData)
    {
        var isPlaneTypeNotMultiple = string.Empty;
        var planes = new List<ThreeJsPlaneData>();
        foreach (var planeId in planeIds)
        {
            if (_venueData.GeometryData.PlaneDataCollection.TryGetValue(planeId, out var plane))
            {
                planes.Add(plane);
            }
        }
        planesData = planes;
        // An empty selection counts as all audience, so the type stays single.
        bool isAllAudience = planes.All(x => x.Type == (int)PlaneType.Audience);
        if (isAllAudience)
        {
            var listeningHeightTypes = planes.GroupBy(x => x.ListeningHeightType);
            // Skip(1).Any() tests whether there is more than one distinct value.
            if (listeningHeightTypes.Skip(1).Any())
            {
                listeningHeight = "Multiple";
            }
        }
        else
        {
            var planeTypes = planes.GroupBy(x => x.Type);
            if (planeTypes.Skip(1).Any())
            {
                isPlaneTypeNotMultiple = "Multiple";
            }
        }
        return isPlaneTypeNotMultiple;
    }

    public string GetPlaneTypeInfoForSoc(List<string> planeIds, ref string listeningHeight, out List<ThreeJsPlaneData> planesData)
    {
        var isPlaneTypeNotMultiple = string.Empty;
        var planes = new List<ThreeJsPlaneData>();
        foreach (var planeId in planeIds)
        {
            if (_venueData.GeometryData.PlaneDataCollection.TryGetValue(planeId, out var plane)
                && plane.Type != (int)PlaneType.Image)
            {
                planes.Add(plane);
            }
        }
        planesData = planes;
        bool isAllAudience = planes.All(plane => plane.Type == (int)PlaneType.Audience);
        if (isAllAudience)
        {
            var listeningHeightTypes = planes.GroupBy(x => x.ListeningHeightType);
            if (listeningHeightTypes.Skip(1).Any())
            {
                listeningHeight = "Multiple";
            }
        }
        else
        {
            var planeTypes = planes.GroupBy(x => x.Type);
            if (planeTypes.Skip(1).Any())
            {
                isPlaneTypeNotMultiple = "Multiple";
            }
        }
        return isPlaneTypeNotMultiple;
    }

    public void UpdatePlaneType(List<string> planeIds, int planeType)
    {
        _ = Parallel.ForEach(planeIds, planeId =>
          {
              if (_venueData.GeometryData.PlaneDataCollection.TryGetValue(planeId, out var plane))
              {
                  // A type of 0 or less, and image planes, are never retyped.
                  if (planeType > 0 && plane.Type != (int)PlaneType.Image)
                  {
                      // Choosing a real type clears IsMapped. Choosing Unmapped keeps the current
                      // mapped flag.
                      if (planeType != (int)PlaneType.Architectural)
                      {
                          plane.IsMapped = 0;
                      }
                      plane.Type = planeType;
                      // Audience planes default to "Seated". Every other type clears the listening
                      // height.
                      plane.ListeningHeightType = planeType == (int)PlaneType.Audience ? "Seated" : string.Empty;
                  }
              }
              else
              {
                  PredictionLogger.Error($"In UpdatePlaneType, Missing Plane ID: {planeId}");
              }
          });
    }

    public VenueDrawingDTO? GetVenueDrawingDetails(string venueDrawingId)
    {
        _venueData.GeometryData.VenueDrawings.TryGetValue(venueDrawingId, out var venueDrawing);
        // This throws if the id is missing, because Clone is called on null.
        return (VenueDrawingDTO)venueDrawing.Clone();
    }

    public void AddUpdateVenueDrawing(VenueDrawingDTO venueDrawingDTO)
    {
        // An unknown or empty id gets a freshly numbered "vd_" id instead of being stored under
        // the given key.
        if (!string.IsNullOrEmpty(venueDrawingDTO.VenueDrawingId)
            && _venueData.GeometryData.VenueDrawings.TryGetValue(venueDrawingDTO.VenueDrawingId, out var _))
        {
            _venueData.GeometryData.VenueDrawings[venueDrawingDTO.VenueDrawingId] = venueDrawingDTO;
        }
        else
        {
            venueDrawingDTO.VenueDrawingId = GetNextVenueDrawingId();
            _venueData.GeometryData.VenueDrawings[venueDrawingDTO.VenueDrawingId] = venueDrawingDTO;
        }
    }

    public bool HasImage(List<ThreeJsPlaneData> planes)
    {
        return planes.Any(x => x.Type == (int)PlaneType.Image);
    }

    public bool IsIntermediateState(List<string> planeIds)
    {
        var planes = new List<ThreeJsPlaneData>();
        foreach (var planeId in planeIds)
        {
            if (_venueData.GeometryData.PlaneDataCollection.TryGetValue(planeId, out var plane))
            {
                planes.Add(plane);
            }
        }
        var mappedStates = planes.GroupBy(p => p.IsMapped);
        return mappedStates.Skip(1).Any();
    }

    public bool IsIntermediateState(List<ThreeJsPlaneData> planes)
    {
        var mappedStates = planes.GroupBy(p => p.IsMapped);
        return mappedStates.Skip(1).Any();
    }
    public bool IsIntermediateStateForIsSolid(List<ThreeJsPlaneData> planes)
    {
        var mappedStates = planes.GroupBy(p => p.IsSolid);
        return mappedStates.Skip(1).Any();
    }

    public bool IsDegenerateSelected(List<string> planeIds)
    {
        var planes = new List<ThreeJsPlaneData>();
        foreach (var planeId in planeIds)
        {
            if (_venueData.GeometryData.PlaneDataCollection.TryGetValue(planeId, out var plane))
            {
                planes.Add(plane);
            }
        }
        return planes.Any(x => x.IsDegenarate == 1);
    }

    public bool IsDegenerateSelected(List<ThreeJsPlaneData> planes)
    {
        return planes.Any(x => x.IsDegenarate == 1);
    }

    public void UpdatePlane(ThreeJsPlaneData plane)
    {
        if (_venueData.GeometryData.PlaneDataCollection.TryGetValue(plane.Id, out var _))
        {
            _venueData.GeometryData.PlaneDataCollection[plane.Id] = plane;
        }
        else
        {
            PredictionLogger.Error($"In UpdatePlane, Missing Plane ID: {plane.Id}");
        }
    }

    public ThreeJs? GetThreeJsDataFromVenue()
    {
        var threeJs = (ThreeJs)_venueData.GeometryData.Clone();
        foreach (var tagEntry in threeJs.Tags)
        {
            if (_venueData.TreeViewItemsRepository.TryGetValue(tagEntry.Key, out var treeViewItem))
            {
                tagEntry.Value.TreeViewItems = new LinkedList<TreeViewItem>(treeViewItem);
            }
        }
        return threeJs;
    }

    public ThreeJsForAcosuticGcfSnapshot GetThreeJsDataForAcosuticGcfSnapshot()
    {
        var planesData = _venueData.GeometryData.PlaneDataCollection.Values.ToList();
        // Hidden planes and unmapped planes not included in mapping are left out of the snapshot.
        planesData.RemoveAll(x => x.IsHidden || (x.Type == (int)PlaneType.Architectural && !(Convert.ToBoolean(x.IsMapped))));
        var threeJs = new ThreeJsForAcosuticGcfSnapshot();
        threeJs.Vertices = _venueData.GeometryData.Vertices;
        foreach (var plane in planesData)
        {
            threeJs.PlaneDataCollection[plane.Id] = plane;
        }
        return (ThreeJsForAcosuticGcfSnapshot)threeJs.Clone();
    }

    public bool IsEmptyVenue()
    {
        bool isEmptyVenue = true;
        if (_venueData.GeometryData.PlaneDataCollection.Any())
        {
            isEmptyVenue = false;
        }
        return isEmptyVenue;
    }

    public void ClearVenue()
    {
        _venueData.GeometryData.BalconySO.Clear();
        _venueData.GeometryData.NormalSO.Clear();
        _venueData.GeometryData.RevolutionSO.Clear();
        _venueData.GeometryData.DeletedVertices.Clear();
        _venueData.GeometryData.ObjectIds.Clear();
        _venueData.GeometryData.PlaneDataCollection.Clear();
        _venueData.GeometryData.Tags.Clear();
        _venueData.GeometryData.VenueDrawings.Clear();
        _venueData.GeometryData.Vertices.Clear();
        ClearBlocks();
        ClearSpecialGeometries();
        ClearDegeratedPlaneIds();
        this.ClearTreeViewItemsRepository();
        ClearObjectIds();
    }

    public void CreateVenue(ThreeJs data, Dictionary<string, LinkedList<TreeViewItem>> venueTreeViewItemsRepository)
    {
        //PlaneTags
        foreach (var tag in data.Tags)
        {
            if (!_venueData.GeometryData.Tags.ContainsKey(tag.Key))
            {
                this._venueData.GeometryData.Tags[tag.Key] = tag.Value;
                // "t_0" is added as the root. Every other tag is attached under its ParentTagID.
                if (tag.Key == "t_0")
                {
                    this.AddMasterTagTreeViewItem();
                }
                else
                {
                    // Tags are processed in dictionary order. A child met before its parent causes
                    // an empty parent list to be created, and the parent is then appended to its
                    // own parent.
                    this.AddGroup(tag.Value.ParentTagID, tag.Key);
                }
            }
        }

        //Object Ids
        foreach (var objectId in data.ObjectIds)
        {
            this.AddObjectId(objectId);
        }

        //Special Geometry
        foreach (var specialGeometry in data.SpecialGeometry)
        {
            this.AddSpecialGeometry(specialGeometry.Value);
        }

        //Blocks
        foreach (var block in data.Blocks)
        {
            this.AddBlock(block.Value);
        }

        //Venue Drawings
        foreach (var venuedrawing in data.VenueDrawings)
        {
            if (!_venueData.GeometryData.VenueDrawings.ContainsKey(venuedrawing.Key))
            {
                this._venueData.GeometryData.VenueDrawings[venuedrawing.Key] = venuedrawing.Value;
            }
        }

        //PlaneData
        foreach (var plane in data.PlaneDataCollection)
        {
            // Planes are added after tags, because AddPlaneToTreeView needs the plane's group to
            // exist.
            this._venueData.GeometryData.PlaneDataCollection[plane.Key] = plane.Value;
            this.AddPlaneToTreeView(plane.Value.TagId, plane.Value.Id);
        }

        //Vertices
        foreach (var vertexData in data.Vertices)
        {
            this._venueData.GeometryData.Vertices[vertexData.Key] = vertexData.Value;
        }

        //Balcony Spl Obj
        foreach (var bso in data.BalconySO)
        {
            this._venueData.GeometryData.BalconySO[bso.Key] = bso.Value;
        }

        //Normal Spl Obj
        foreach (var nso in data.NormalSO)
        {
            this._venueData.GeometryData.NormalSO[nso.Key] = nso.Value;
        }

        //Revolution Spl Obj
        foreach (var rso in data.RevolutionSO)
        {
            this._venueData.GeometryData.RevolutionSO[rso.Key] = rso.Value;
        }

        //FE TreeView
        if (venueTreeViewItemsRepository != null && venueTreeViewItemsRepository.Any())
        {
            this.SetTreeViewItemsRepository(venueTreeViewItemsRepository);
        }
    }

    public void AddVertex(ThreeJsVertex vertex)
    {
        _venueData.GeometryData.Vertices[vertex.Id] = vertex;
    }

    /// <summary>
    /// To find the vertices that does not belong to set of planes provided
    /// </summary>
    /// <param name="planeIds">Plane ids to ignore</param>
    /// <returns>Set of vertices that does not belong to plane ids provided</returns>
    public HashSet<string> GetUniqueVerticesFromOtherPlanes(HashSet<string> planeIds)
    {
        HashSet<string> verticesToKeep = [];

        // If the counts are equal, all planes are assumed excluded and the result is empty.
        if (_venueData.GeometryData.PlaneDataCollection.Count != planeIds.Count)
        {
            foreach (var threeJsPlaneData in _venueData.GeometryData.PlaneDataCollection.Values)
            {
                if (!planeIds.Contains(threeJsPlaneData.Id))
                {
                    foreach (var vertexId in threeJsPlaneData.Value)
                    {
                        verticesToKeep.Add(vertexId);
                    }
                }
            }
        }
        return verticesToKeep;
    }

    public void UpdateVertex(ThreeJsVertex vertex)
    {
        if (_venueData.GeometryData.Vertices.ContainsKey(vertex.Id))
        {
            _venueData.GeometryData.Vertices[vertex.Id] = vertex;
        }
        else
        {
            string errorString = $"Didn't find vertex in GeometryData for the vertex id {vertex.Id}";
            PredictionLogger.Error(errorString);
        }
    }

    public string GetListeningHeightType(string planeId)
    {
        string listeningHeightType = string.Empty;
        var plane = _venueData.GeometryData.PlaneDataCollection.TryGetValue(planeId, out var value);
        if (plane)
        {
            listeningHeightType = value.ListeningHeightType;
        }
        return listeningHeightType;
    }

    public VenueDrawingDTO? GetVenueDrawingPlane(string venueDrawingId)
    {
        if (_venueData.GeometryData.VenueDrawings.TryGetValue(venueDrawingId, out var venueDrawingPlane))
        {
            return venueDrawingPlane;
        }
        return null;
    }

    public void AddPlane(ThreeJsPlaneData planeData)
    {
        this._venueData.GeometryData.PlaneDataCollection[planeData.Id] = planeData;
        this.AddPlaneToTreeView(planeData.TagId, planeData.Id);
    }

    public string GetObjectId(string planeId)
    {
        string objectId = string.Empty;
        var plane = _venueData.GeometryData.PlaneDataCollection.TryGetValue(planeId, out var value);
        if (plane)
        {
            objectId = value.ObjectId;
        }
        return objectId;
    }

    public bool IsVisiblePlanesExists(bool includeAudience, bool includeVirtual, bool includeArchitectural)
    {
        // Architectural means IsMapped == 1, whatever the plane type.
        return _venueData.GeometryData.PlaneDataCollection.FirstOrDefault(x =>
        (includeAudience && x.Value.Type == (int)PlaneType.Audience && !x.Value.IsHidden) ||
        (includeVirtual && x.Value.Type == (int)PlaneType.Virtual && !x.Value.IsHidden) ||
        (includeArchitectural && x.Value.IsMapped == PredictionConstants.PLANE_MAPPED && !x.Value.IsHidden)).Value != null;
    }

    public bool IsVisibleAudiencePlaneExists()
    {
        return _venueData.GeometryData.PlaneDataCollection.FirstOrDefault(x =>
        (x.Value.Type == (int)PlaneType.Audience && !x.Value.IsHidden)).Value != null;
    }

    public int GetPlanesCountInMemory()
    {
        return _venueData.GeometryData.PlaneDataCollection.Count;
    }

    private void UpdateIncludeInMapping(string propertyValue, ThreeJsPlaneData plane)
    {
        plane.IsMapped = Convert.ToInt32(Convert.ToBoolean(propertyValue));
        // Toggling mapping always resets the type to Unmapped.
        plane.Type = (int)PlaneType.Architectural;
    }

    private void UpdateIncludeInMapping(string propertyValue, List<string> planeIds)
    {
        _ = Parallel.ForEach(planeIds, planeId =>
        {
            if (_venueData.GeometryData.PlaneDataCollection.TryGetValue(planeId, out var plane) && plane.Type != (int)PlaneType.Image)
            {
                UpdateIncludeInMapping(propertyValue, plane);
            }
        });
    }

    private static void UpdateIsSolid(string propertyValue, ThreeJsPlaneData plane)
    {
        plane.IsSolid = Convert.ToInt32(Convert.ToBoolean(propertyValue));
    }

    private void UpdateIsSolid(string propertyValue, List<string> planeIds)
    {
        _ = Parallel.ForEach(planeIds, planeId =>
        {
            if (_venueData.GeometryData.PlaneDataCollection.TryGetValue(planeId, out var plane)
                && plane.Type != (int)PlaneType.Image
                && plane.Type != (int)PlaneType.Image)
            {
                UpdateIsSolid(propertyValue, plane);
            }
        });
    }

    private void UpdateListeningHeight(string propertyValue, ThreeJsPlaneData plane)
    {
        plane.ListeningHeightType = propertyValue;
        // Setting a listening height turns the plane into an audience plane.
        plane.Type = (int)PlaneType.Audience;
    }

    private void UpdateListeningHeight(string propertyValue, List<string> planeIds)
    {
        _ = Parallel.ForEach(planeIds, planeId =>
        {
            if (_venueData.GeometryData.PlaneDataCollection.TryGetValue(planeId, out var plane) && plane.Type != (int)PlaneType.Image)
            {
                UpdateListeningHeight(propertyValue, plane);
            }
        });
    }

    public void ConvertToNormalPlanes(IEnumerable<string> planeIds)
    {
        _ = Parallel.ForEach(planeIds, planeId =>
          {
              if (_venueData.GeometryData.PlaneDataCollection.TryGetValue(planeId, out var plane))
              {
                  plane.IsSOPlane = false;
                  plane.IsConvertedPlane = true;
                  plane.ObjectId = string.Empty;
              }
              else
              {
                  PredictionLogger.Error($"In ConvertToNormalPlanes, Missing Plane ID: {planeId}");
              }
          });
    }

    #region SpecialGeometries
    public SpecialGeometry CreateSpecialGeometry(string modelName)
    {
        // The counter is incremented before use, so the first id is "splgm_1".
        var defaultGeometryId = $"splgm_{++this._venueData.SpecialGeometryCount}";
        SpecialGeometry sp = new()
        {
            HAngle = 180d,
            X = 0d,
            Y = 1d,
            Z = 1.2,
            Id = defaultGeometryId,
            TagId = "t_1",
            ModelName = modelName
        };
        _venueData.GeometryData.SpecialGeometry.Add(defaultGeometryId, sp);
        AddSpecialGeometryInTreeView(sp.TagId, sp.Id);
        return sp;
    }

    public void AddSpecialGeometry(SpecialGeometry specialGeometry)
    {
        // Dictionary.Add throws on a duplicate id.
        this._venueData.GeometryData.SpecialGeometry.Add(specialGeometry.Id, specialGeometry);
        this.AddSpecialGeometryInTreeView(specialGeometry.TagId, specialGeometry.Id);
    }

    public void UpdateSpecialGeometry(SpecialGeometry spatDto)
    {
        if (_venueData.GeometryData.SpecialGeometry.TryGetValue(spatDto.Id, out var geometry))
        {
            geometry.HAngle = spatDto.HAngle;
            geometry.X = spatDto.X;
            geometry.Y = spatDto.Y;
            geometry.Z = spatDto.Z;
            geometry.ModelName = spatDto.ModelName;
        }
    }

    public void DeleteSpecialGeometry(string specialGeometryId)
    {
        if (_venueData.GeometryData.SpecialGeometry!.Remove(specialGeometryId, out var geometry))
        {
            DeleteSpecialGeometryInTreeView(specialGeometryId);
        }
    }

    public Dictionary<string, SpecialGeometry> GetSpecialGeometriesClone()
    {
        var result = new Dictionary<string, SpecialGeometry>();
        foreach (var geometry in _venueData.GeometryData.SpecialGeometry)
        {
            result.Add(geometry.Key, (SpecialGeometry)geometry.Value.Clone());
        }
        return result;
    }

    public void ClearSpecialGeometries()
    {
        _venueData.GeometryData.SpecialGeometry.Clear();
    }

    public SpecialGeometry? GetSpecialGeometry(string specialGeometryId)
    {
        _ = _venueData.GeometryData.SpecialGeometry.TryGetValue(specialGeometryId, out var geometry);
        return geometry;
    }

    public IEnumerable<SpecialGeometry> GetSpecialGoemtriesByTagId(string tagId)
    {
        return _venueData.GeometryData.SpecialGeometry.Values.Where(x => x.TagId == tagId);
    }

    public void UpdateSpecialGeometryProperty(string specialGeometryId, string propertyKey, string propertyValue, bool unitConversionRequired)
    {
        if (_venueData.GeometryData.SpecialGeometry.TryGetValue(specialGeometryId, out var geometry))
        {
            switch (propertyKey)
            {
                case "posX":
                    // Positions can be entered in feet and are stored in meters.
                    geometry.X = unitConversionRequired ? Convert.ToDouble(propertyValue).ConvertFeetToMeters() : Convert.ToDouble(propertyValue);
                    break;
                case "posY":
                    geometry.Y = unitConversionRequired ? Convert.ToDouble(propertyValue).ConvertFeetToMeters() : Convert.ToDouble(propertyValue);
                    break;
                case "posZ":
                    geometry.Z = unitConversionRequired ? Convert.ToDouble(propertyValue).ConvertFeetToMeters() : Convert.ToDouble(propertyValue);
                    break;
                case "HAngle":
                    geometry.HAngle = Convert.ToDouble(propertyValue);
                    break;
                case "tagName":
                    geometry.TagId = propertyValue;
                    // TagId is set before the tree move so the two stay in agreement.
                    MoveSpecialGeometry(specialGeometryId, propertyValue);
                    break;
                default: break;
            }
        }
    }

    public List<string> GetSpecialGeometryIdsByTagIds(List<string> tagIds)
    {
        var result = new List<string>();
        foreach (var spg in _venueData.GeometryData.SpecialGeometry)
        {
            if (tagIds.Contains(spg.Value.TagId))
            {
                result.Add(spg.Key);
            }
        }
        return result;
    }

    public List<string> GetTagsOfSpecialGeometries(IEnumerable<string> specialGeometryIds)
    {
        var result = new List<string>();
        foreach (var sGId in specialGeometryIds)
        {
            if (_venueData.GeometryData.SpecialGeometry.TryGetValue(sGId, out var sg))
            {
                result.Add(sg.TagId);
            }
        }
        return result;
    }

    public void HideSpecialGeometry(string specialGeometryId, bool value)
    {
        if (_venueData.GeometryData.SpecialGeometry.TryGetValue(specialGeometryId, out var geometry))
        {
            geometry.IsHidden = value;
        }
    }
    #endregion

    #region SpecialObjects

    public void AddBalconyPoint(string sOId, IEnumerable<SpecialObject2DData> specialObject2DDataList)
    {
        foreach (var point in specialObject2DDataList)
        {
            if (_venueData.GeometryData.BalconySO.TryGetValue(sOId, out var value))
            {
                if (value.SpecialObject2DData.TryGetValue(point.Id, out _))
                {
                    value.SpecialObject2DData[point.Id] = point;
                }
                else
                {
                    value.SpecialObject2DData.Add(point.Id, point);
                }
            }
        }
    }

    public void AddNormalPoint(string sOId, IEnumerable<SpecialObject2DData> specialObject2DDataList)
    {
        foreach (var point in specialObject2DDataList)
        {
            if (_venueData.GeometryData.NormalSO.TryGetValue(sOId, out var value))
            {
                if (value.SpecialObject2DData.TryGetValue(point.Id, out _))
                {
                    value.SpecialObject2DData[point.Id] = point;
                }
                else
                {
                    value.SpecialObject2DData.Add(point.Id, point);
                }
            }
        }
    }

    public void AddRevolutionPoint(string sOId, IEnumerable<SpecialObject2DData> specialObject2DDataList)
    {
        foreach (var point in specialObject2DDataList)
        {
            if (_venueData.GeometryData.RevolutionSO.TryGetValue(sOId, out var value))
            {
                if (value.SpecialObject2DData.TryGetValue(point.Id, out _))
                {
                    value.SpecialObject2DData[point.Id] = point;
                }
                else
                {
                    value.SpecialObject2DData.Add(point.Id, point);
                }
            }
        }
    }

    public void CreateBalcony(BalconySpecialObjectDTO balcony)
    {
        if (!_venueData.GeometryData.BalconySO.ContainsKey(balcony.Id))
        {
            _ = _venueData.GeometryData.BalconySO.TryAdd(balcony.Id, balcony);
        }
        else
        {
            PredictionLogger.Error($"Balcony already exists with ID: {balcony.Id}");
        }
    }

    public void CreateNormal(NormalSpecialObjectDTO normal)
    {
        if (!_venueData.GeometryData.NormalSO.ContainsKey(normal.Id))
        {
            _ = _venueData.GeometryData.NormalSO.TryAdd(normal.Id, normal);
        }
        else
        {
            PredictionLogger.Error($"Normal already exists with ID: {normal.Id}");
        }
    }

    public void CreateRevolution(RevolutionSpecialObjectDTO revolution)
    {
        if (!_venueData.GeometryData.RevolutionSO.ContainsKey(revolution.Id))
        {
            _ = _venueData.GeometryData.RevolutionSO.TryAdd(revolution.Id, revolution);
        }
        else
        {
            PredictionLogger.Error($"Revolution already exists with ID: {revolution.Id}");
        }
    }

    public void DeleteBalcony(List<string> ids)
    {
        foreach (var id in ids)
        {
            if (_venueData.GeometryData.BalconySO.TryGetValue(id, out var balconyToDelete))
            {
                // A linked child is also removed from its parent's linked map.
                if (balconyToDelete.IsLinked &&
                    _venueData.GeometryData.BalconySO.TryGetValue(balconyToDelete.ParentSoIdWhenLinked, out var balconyOfLinked))
                {
                    _ = balconyOfLinked.LinkedSoIdsAndMirroredAxis.Remove(id);
                }
                _ = _venueData.GeometryData.BalconySO.Remove(id, out var _);
            }
            else
            {
                PredictionLogger.Information($"Balcony to delete not found with ID: {id}");
            }
        }
    }

    public void DeleteBalconyUsingGroupId(List<string> soGroupIds)
    {
        var ids = new List<string>();
        foreach (var groupId in soGroupIds)
        {
            // Only the first special object with the group id is deleted.
            var selectedBalcony = this._venueData.GeometryData.BalconySO.FirstOrDefault(x => x.Value.GroupId.Equals(groupId));
            if (selectedBalcony.Key != null)
            {
                ids.Add(selectedBalcony.Key);
            }
        }
        this.DeleteBalcony(ids);
    }

    public void DeleteNormal(List<string> ids)
    {
        foreach (var id in ids)
        {
            if (_venueData.GeometryData.NormalSO.TryGetValue(id, out var normalToDelete))
            {
                if (normalToDelete.IsLinked &&
                    _venueData.GeometryData.NormalSO.TryGetValue(normalToDelete.ParentSoIdWhenLinked, out var normalOfLinked))
                {
                    _ = normalOfLinked.LinkedSoIdsAndMirroredAxis.Remove(id);
                }
                _ = _venueData.GeometryData.NormalSO.Remove(id, out var _);
            }
            else
            {
                PredictionLogger.Information($"Normal to delete not found with ID: {id}");
            }
        }
    }

    public void DeleteNormalUsingGroupId(List<string> soGroupIds)
    {
        var ids = new List<string>();
        foreach (var groupId in soGroupIds)
        {
            var selectedNormal = this._venueData.GeometryData.NormalSO.FirstOrDefault(x => x.Value.GroupId.Equals(groupId));
            if (selectedNormal.Key != null)
            {
                ids.Add(selectedNormal.Key);
            }
        }
        this.DeleteNormal(ids);
    }

    public void DeleteRevolution(List<string> ids)
    {
        foreach (var id in ids)
        {
            if (_venueData.GeometryData.RevolutionSO.TryGetValue(id, out var revolutionToDelete))
            {
                if (revolutionToDelete.IsLinked &&
                    _venueData.GeometryData.RevolutionSO.TryGetValue(revolutionToDelete.ParentSoIdWhenLinked, out var revolutionOfLinked))
                {
                    _ = revolutionOfLinked.LinkedSoIdsAndMirroredAxis.Remove(id);
                }
                _ = _venueData.GeometryData.RevolutionSO.Remove(id, out var _);
            }
            else
            {
                PredictionLogger.Information($"Revolution to delete not found with ID: {id}");
            }
        }
    }

    public void DeleteRevolutionUsingGroupId(List<string> soGroupIds)
    {
        var ids = new List<string>();
        foreach (var groupId in soGroupIds)
        {
            var selectedRevolution = this._venueData.GeometryData.RevolutionSO.FirstOrDefault(x => x.Value.GroupId.Equals(groupId));
            if (selectedRevolution.Key != null)
            {
                ids.Add(selectedRevolution.Key);
            }
        }
        this.DeleteRevolution(ids);
    }

    public List<string> GetAllPlaneIds()
    {
        return [.. this._venueData.GeometryData.PlaneDataCollection.Keys];
    }

    public KeyValuePair<string, BalconySpecialObjectDTO> GetBalcony(string balconyId)
    {
        KeyValuePair<string, BalconySpecialObjectDTO> result = default;
        if (_venueData.GeometryData.BalconySO.TryGetValue(balconyId, out var balcony))
        {
            result = new KeyValuePair<string, BalconySpecialObjectDTO>(balconyId, (BalconySpecialObjectDTO)balcony.Clone());
        }
        return result;
    }

    public Dictionary<string, SpecialObject2DData> GetBalcony2dData(string splObjId)
    {
        var result = new Dictionary<string, SpecialObject2DData>();
        if (_venueData.GeometryData.BalconySO.TryGetValue(splObjId, out var specialObjectDTO))
        {
            foreach (var point in specialObjectDTO.SpecialObject2DData)
            {
                result.Add(point.Key, (SpecialObject2DData)point.Value.Clone());
            }
        }
        return result;
    }

    public List<string> GetBalconyEdgePlanes(string id, string edgeId)
    {
        var result = new List<string>();
        if (_venueData.GeometryData.BalconySO.TryGetValue(id, out var balcony) && balcony.Edges.TryGetValue(edgeId, out var edge))
        {
            result.AddRange(edge.Planes);
        }
        return result;
    }

    public Dictionary<string, SOCEdges> GetBalconyEdges(string balconyId)
    {
        var result = new Dictionary<string, SOCEdges>();
        if (_venueData.GeometryData.BalconySO.TryGetValue(balconyId, out var balcony))
        {
            foreach (var edge in balcony.Edges)
            {
                result.Add(edge.Key, (SOCEdges)edge.Value.Clone());
            }
        }
        return result;
    }

    public List<string> GetBalconyPlanesFromDb(string balconyId)
    {
        var result = new List<string>();
        if (_venueData.GeometryData.BalconySO.TryGetValue(balconyId, out var balcony))
        {
            result.AddRange(balcony.PlaneIds);
        }
        return result;
    }

    public KeyValuePair<string, BalconySpecialObjectDTO> GetBalconySOUsingSOId(string sOId)
    {
        return GetBalcony(sOId);
    }

    public ThreeJs GetLastSavedVenueDataFromDB(ThreeJs venueData)
    {
        return (ThreeJs)_venueData.GeometryData.Clone();
    }

    public ThreeJs GetThreeJsDataBySOC(string socId)
    {
        var result = new ThreeJs();
        if (string.IsNullOrEmpty(socId))
        {
            return result;
        }
        var planeIds = new List<string>();
        if (socId.Contains("bso_"))
        {
            var balconySO = GetBalconySOUsingSOId(socId);
            if (!string.IsNullOrEmpty(balconySO.Key))
            {
                result.BalconySO[balconySO.Key] = balconySO.Value;
                planeIds.AddRange(balconySO.Value.PlaneIds);
            }
        }
        else if (socId.Contains("nso_"))
        {
            var normalSO = GetNormalSOUsingSOId(socId);
            if (!string.IsNullOrEmpty(normalSO.Key))
            {
                result.NormalSO[normalSO.Key] = normalSO.Value;
                planeIds.AddRange(normalSO.Value.PlaneIds);
            }
        }
        else if (socId.Contains("rso_"))
        {
            var revoSO = GetRevolutionSOUsingSOId(socId);
            if (!string.IsNullOrEmpty(revoSO.Key))
            {
                result.RevolutionSO[revoSO.Key] = revoSO.Value;
                planeIds.AddRange(revoSO.Value.PlaneIds);
            }
        }
        if (planeIds.Count > 0)
        {
            var threeJs = GetThreeJsData(planeIds, false);
            foreach (var plane in threeJs.PlaneDataCollection)
            {
                result.PlaneDataCollection[plane.Key] = plane.Value;
            }
            foreach (var vertex in threeJs.Vertices)
            {
                result.Vertices[vertex.Key] = vertex.Value;
            }
            foreach (var venueDrawing in threeJs.VenueDrawings)
            {
                result.VenueDrawings[venueDrawing.Key] = venueDrawing.Value;
            }
            foreach (var tag in threeJs.Tags)
            {
                result.Tags[tag.Key] = tag.Value;
            }
            result.ObjectIds = threeJs.ObjectIds;
        }
        return result;
    }

    public KeyValuePair<string, NormalSpecialObjectDTO> GetNormal(string normalId)
    {
        KeyValuePair<string, NormalSpecialObjectDTO> result = default;
        if (_venueData.GeometryData.NormalSO.TryGetValue(normalId, out var normal))
        {
            result = new KeyValuePair<string, NormalSpecialObjectDTO>(normalId, (NormalSpecialObjectDTO)normal.Clone());
        }
        return result;
    }

    public Dictionary<string, SpecialObject2DData> GetNormal2dData(string splObjId)
    {
        var result = new Dictionary<string, SpecialObject2DData>();
        if (_venueData.GeometryData.NormalSO.TryGetValue(splObjId, out var specialObjectDTO))
        {
            foreach (var point in specialObjectDTO.SpecialObject2DData)
            {
                result.Add(point.Key, (SpecialObject2DData)point.Value.Clone());
            }
        }
        return result;
    }

    public List<string> GetNormalEdgePlanes(string id, string edgeId)
    {
        var result = new List<string>();
        if (_venueData.GeometryData.NormalSO.TryGetValue(id, out var normal) && normal.Edges.TryGetValue(edgeId, out var edge))
        {
            result.AddRange(edge.Planes);
        }
        return result;
    }

    public Dictionary<string, SOCEdges> GetNormalEdges(string normalId)
    {
        var result = new Dictionary<string, SOCEdges>();
        if (_venueData.GeometryData.NormalSO.TryGetValue(normalId, out var normal))
        {
            foreach (var edge in normal.Edges)
            {
                result.Add(edge.Key, (SOCEdges)edge.Value.Clone());
            }
        }
        return result;
    }

    public List<string> GetNormalPlanesFromDb(string sOId)
    {
        var result = new List<string>();
        if (_venueData.GeometryData.NormalSO.TryGetValue(sOId, out var normal))
        {
            result.AddRange(normal.PlaneIds);
        }
        return result;
    }

    public KeyValuePair<string, NormalSpecialObjectDTO> GetNormalSOUsingSOId(string sOId)
    {
        return GetNormal(sOId);
    }

    /// <summary>
    /// To return the planeids inside simple objects available in venue
    /// </summary>
    /// <param name="soIds"></param>
    /// <returns></returns>
    public List<string> GetPlanesAndImagesInsideObjects(List<string> soIds)
    {
        IEnumerable<string> planeIds = null;
        var response = new List<string>();
        foreach (var soId in soIds)
        {
            planeIds = this.GetSocPlaneIds(soId);
            response.AddRange(planeIds);
        }
        return response;
    }

    public KeyValuePair<string, RevolutionSpecialObjectDTO> GetRevolution(string revolutionId)
    {
        KeyValuePair<string, RevolutionSpecialObjectDTO> result = default;
        if (_venueData.GeometryData.RevolutionSO.TryGetValue(revolutionId, out var revolution))
        {
            result = new KeyValuePair<string, RevolutionSpecialObjectDTO>(revolutionId, (RevolutionSpecialObjectDTO)revolution.Clone());
        }
        return result;
    }

    public Dictionary<string, SpecialObject2DData> GetRevolution2dData(string splObjId)
    {
        var result = new Dictionary<string, SpecialObject2DData>();

        if (_venueData.GeometryData.RevolutionSO.TryGetValue(splObjId, out var specialObjectDTO))
        {

            foreach (var point in specialObjectDTO.SpecialObject2DData)
            {

                result.Add(point.Key, (SpecialObject2DData)point.Value.Clone());

            }
        }
        return result;
    }

    public List<string> GetRevolutionEdgePlanes(string id, string edgeId)
    {
        var result = new List<string>();
        if (_venueData.GeometryData.RevolutionSO.TryGetValue(id, out var revolution) && revolution.Edges.TryGetValue(edgeId, out var edge))
        {
            result.AddRange(edge.Planes);
        }
        return result;
    }

    public Dictionary<string, SOCEdges> GetRevolutionEdges(string revolutionId)
    {
        var result = new Dictionary<string, SOCEdges>();
        if (_venueData.GeometryData.RevolutionSO.TryGetValue(revolutionId, out var revolution))
        {
            foreach (var edge in revolution.Edges)
            {
                result.Add(edge.Key, (SOCEdges)edge.Value.Clone());
            }
        }
        return result;
    }

    public List<string> GetRevolutionPlanesFromDb(string sOId)
    {
        var result = new List<string>();
        if (_venueData.GeometryData.RevolutionSO.TryGetValue(sOId, out var revolution))
        {
            result.AddRange(revolution.PlaneIds);
        }
        return result;
    }

    public KeyValuePair<string, RevolutionSpecialObjectDTO> GetRevolutionSOUsingSOId(string sOId)
    {
        return GetRevolution(sOId);
    }

    public string GetSocName(string id)
    {
        var name = string.Empty;
        if (id.StartsWith("bso_"))
        {
            if (_venueData.GeometryData.BalconySO.TryGetValue(id, out var balcony))
            {
                name = balcony.Name;
            }
        }
        else if (id.StartsWith("nso_"))
        {
            if (_venueData.GeometryData.NormalSO.TryGetValue(id, out var normal))
            {
                name = normal.Name;
            }
        }
        else if (id.StartsWith("rso_"))
        {
            if (_venueData.GeometryData.RevolutionSO.TryGetValue(id, out var revo))
            {
                name = revo.Name;
            }
        }
        return name;
    }

    public IEnumerable<string>? GetSocPlaneIds(string socId)
    {
        IEnumerable<string>? planeIds = null;
        if (socId.StartsWith("bso_"))
        {
            planeIds = GetBalconyPlanesFromDb(socId);
        }
        else if (socId.StartsWith("nso_"))
        {
            planeIds = GetNormalPlanesFromDb(socId);
        }
        else if (socId.StartsWith("rso_"))
        {
            planeIds = GetRevolutionPlanesFromDb(socId);
        }
        return planeIds;
    }

    public void HideSoc(string id, ButtonState value)
    {
        if (id.StartsWith("bso_"))
        {
            if (_venueData.GeometryData.BalconySO.TryGetValue(id, out var balcony))
            {
                balcony.IsHidden = value;
            }
        }
        else if (id.StartsWith("nso_"))
        {
            if (_venueData.GeometryData.NormalSO.TryGetValue(id, out var normal))
            {
                normal.IsHidden = value;
            }
        }
        else if (id.StartsWith("rso_"))
        {
            if (_venueData.GeometryData.RevolutionSO.TryGetValue(id, out var revo))
            {
                revo.IsHidden = value;
            }
        }
    }

    public void RenameSoc(string id, string name)
    {
        if (id.StartsWith("bso_"))
        {
            if (_venueData.GeometryData.BalconySO.TryGetValue(id, out var balcony))
            {
                balcony.Name = name;
            }
        }
        else if (id.StartsWith("nso_"))
        {
            if (_venueData.GeometryData.NormalSO.TryGetValue(id, out var normal))
            {
                normal.Name = name;
            }
        }
        else if (id.StartsWith("rso_"))
        {
            if (_venueData.GeometryData.RevolutionSO.TryGetValue(id, out var revo))
            {
                revo.Name = name;
            }
        }
    }

    public void UpdateBalcony(BalconySpecialObjectDTO value, out List<string> planeToDeleteFromPlanesTable)
    {
        planeToDeleteFromPlanesTable = [];
        if (_venueData.GeometryData.BalconySO.TryGetValue(value.Id, out var balcony))
        {
            // Planes that were in the old plane list but not the new one are returned to the
            // caller.
            planeToDeleteFromPlanesTable = balcony.PlaneIds.Except(value.PlaneIds).ToList();
            // The stored entry is replaced by value first. The edits below still apply to the old
            // instance captured above.
            _venueData.GeometryData.BalconySO[value.Id] = value;
            Handle2dData(value, balcony);
            HandleEdges(value, balcony);
        }
    }

    private void HandleEdges(ISpecialObject feBalcony, ISpecialObject localBalcony)
    {
        // Edges are deleted before they are added, so only the incoming set remains.
        DeleteEdges(feBalcony, localBalcony);
        AddOrUpdateEdges(feBalcony, localBalcony);
    }

    private void AddOrUpdateEdges(ISpecialObject feSoc, ISpecialObject localSoc)
    {
        foreach (var edge in feSoc.Edges)
        {
            if (localSoc.Edges.ContainsKey(edge.Key))
            {
                localSoc.Edges[edge.Key] = edge.Value;
            }
            else
            {
                localSoc.Edges.Add(edge.Key, edge.Value);
            }
        }
    }

    private void DeleteEdges(ISpecialObject feSoc, ISpecialObject localSoc)
    {
        var edgeKeysInFeSoc = feSoc.Edges.Keys;
        var edgeKeysInDbSoc = localSoc.Edges.Keys;
        var soEdgesToDelete = edgeKeysInDbSoc.Except(edgeKeysInFeSoc);
        DeleteEdges(soEdgesToDelete, localSoc);
    }

    private void DeleteEdges(IEnumerable<string> soEdgesToDelete, ISpecialObject localSoc)
    {
        foreach (var edgeId in soEdgesToDelete)
        {
            _ = localSoc.Edges.Remove(edgeId);
        }
    }

    private void Handle2dData(ISpecialObject feBalcony, ISpecialObject localBalcony)
    {
        if (feBalcony.SpecialObject2DData.Count > 0)
        {
            //normal balcony
            Update2dData(feBalcony, localBalcony);
        }
        else
        {
            //converted 3d created balcony spl obj
            var so2DPointsInDbSoc = localBalcony.SpecialObject2DData.Keys;
            Delete2dPoints(so2DPointsInDbSoc, localBalcony);
            Prepare2dDataForFE(feBalcony.Id, feBalcony.SpecialObject2DData);
            // The placeholder point is keyed by the object id and also added into the incoming
            // dictionary.
            localBalcony.SpecialObject2DData.Add(feBalcony.Id, feBalcony.SpecialObject2DData.FirstOrDefault().Value);
        }
    }

    private void Update2dData(ISpecialObject feSoc, ISpecialObject localSoc)
    {
        Delete2dPoints(feSoc, localSoc);
        AddOrUpdate2DPoints(feSoc, localSoc);
    }

    private void Delete2dPoints(ISpecialObject feSoc, ISpecialObject localSoc)
    {
        var so2DPointsInFeSoc = feSoc.SpecialObject2DData.Keys;
        var so2DPointsInDbSoc = localSoc.SpecialObject2DData.Keys;
        var so2DPointsToDelete = so2DPointsInDbSoc.Except(so2DPointsInFeSoc);
        Delete2dPoints(so2DPointsToDelete, localSoc);
    }

    private void Delete2dPoints(IEnumerable<string> so2DPointsToDelete, ISpecialObject localSoc)
    {
        foreach (var pointId in so2DPointsToDelete)
        {
            _ = localSoc.SpecialObject2DData.Remove(pointId);
        }
    }

    private void AddOrUpdate2DPoints(ISpecialObject feSoc, ISpecialObject localSoc)
    {
        foreach (var point in feSoc.SpecialObject2DData)
        {
            if (localSoc.SpecialObject2DData.ContainsKey(point.Key))
            {
                localSoc.SpecialObject2DData[point.Key] = point.Value;
            }
            else
            {
                localSoc.SpecialObject2DData.Add(point.Key, point.Value);
            }
        }
    }

    private void Prepare2dDataForFE(string balconyId, Dictionary<string, SpecialObject2DData> specialObject2DData)
    {
        SpecialObject2DData data = new()
        {
            Id = "P1",
            Name = "Point 1",
            Angle = null,
            Depth = null,
            Distance = null,
            Height = null
        };
        specialObject2DData.Add(balconyId, data);
    }

    public void UpdateNormal(NormalSpecialObjectDTO value, out List<string> planeToDeleteFromPlanesTable)
    {
        planeToDeleteFromPlanesTable = [];
        if (_venueData.GeometryData.NormalSO.TryGetValue(value.Id, out var normal))
        {
            planeToDeleteFromPlanesTable = normal.PlaneIds.Except(value.PlaneIds).ToList();
            _venueData.GeometryData.NormalSO[value.Id] = value;
            Handle2dData(value, normal);
            HandleEdges(value, normal);
        }
    }

    public void UpdateRevolution(RevolutionSpecialObjectDTO value, out List<string> planeToDeleteFromPlanesTable)
    {
        planeToDeleteFromPlanesTable = [];
        if (_venueData.GeometryData.RevolutionSO.TryGetValue(value.Id, out var revolution))
        {
            planeToDeleteFromPlanesTable = revolution.PlaneIds.Except(value.PlaneIds).ToList();
            _venueData.GeometryData.RevolutionSO[value.Id] = value;
            Handle2dData(value, revolution);
            HandleEdges(value, revolution);
        }
    }

    public void UpdateTypeOfBalconyEdge(string id, string edgeId, int type)
    {
        if (_venueData.GeometryData.BalconySO.TryGetValue(id, out var balcony) && balcony.Edges.TryGetValue(edgeId, out var edge))
        {
            edge.Type = type;
        }
    }

    public void UpdateTypeOfNormalEdge(string id, string edgeId, int type)
    {
        if (_venueData.GeometryData.NormalSO.TryGetValue(id, out var normal) && normal.Edges.TryGetValue(edgeId, out var edge))
        {
            edge.Type = type;
        }
    }

    public void UpdateTypeOfRevolutionEdge(string id, string edgeId, int type)
    {
        if (_venueData.GeometryData.RevolutionSO.TryGetValue(id, out var revolution) && revolution.Edges.TryGetValue(edgeId, out var edge))
        {
            edge.Type = type;
        }
    }

    public List<int> GetAllPlaneType(SOCEdges edge)
    {
        var allPlanesOfEdge = new List<int>();
        foreach (var planeId in edge.Planes)
        {
            if (_venueData.GeometryData.PlaneDataCollection.TryGetValue(planeId, out var plane))
            {
                allPlanesOfEdge.Add(plane.Type);
            }
        }
        return allPlanesOfEdge;
    }

    public void UpdateParentBalcony(string parentBalconyId, string id, string axis)
    {
        if (_venueData.GeometryData.BalconySO.TryGetValue(parentBalconyId, out var parentObj))
        {
            parentObj.LinkedSoIdsAndMirroredAxis[id] = axis;
        }
    }

    public void UpdateParentNormal(string parentNormalId, string id, string axis)
    {
        if (_venueData.GeometryData.NormalSO.TryGetValue(parentNormalId, out var parentObj))
        {
            parentObj.LinkedSoIdsAndMirroredAxis[id] = axis;
        }
    }

    public void UpdateParentRevolution(string parentRevolutionId, string id, string axis)
    {
        if (_venueData.GeometryData.RevolutionSO.TryGetValue(parentRevolutionId, out var parentObj))
        {
            parentObj.LinkedSoIdsAndMirroredAxis[id] = axis;
        }
    }
    #endregion

    public List<string> GetPlanesInTags(List<string> tagIds)
    {
        return _venueData.GeometryData.PlaneDataCollection.Where(x => tagIds.Contains(x.Value.TagId)).Select(y => y.Value.Id).ToList();
    }

    public Dictionary<string, string> GetAvailableTags()
    {
        return _venueData.GeometryData.Tags.AsEnumerable().Where(x => !string.IsNullOrEmpty(x.Value.TagCategory) && x.Value.TagCategory != TagCategory.UNTAGGED.ToString()).OrderBy(x => HelperMethods.PadNumbers(x.Key)).Select(x => new KeyValuePair<string, string>(x.Key, x.Value.Name)).ToDictionary(x => x.Key, x => x.Value);
    }

    public bool IsTagAvailable(string tagId)
    {
        return _venueData.GeometryData.Tags.ContainsKey(tagId);
    }

    public void AddMasterTag()
    {
        if (!_venueData.GeometryData.Tags.ContainsKey("t_0"))
        {
            _ = _venueData.GeometryData.Tags.TryAdd("t_0", new Tag()
            {
                Id = "t_0",
                Name = "MasterTag"
            });
            this.AddMasterTagTreeViewItem();
        }
        else
        {
            PredictionLogger.Error("Master Tree View Item already present - AddMasterTag");
        }
    }

    public void AddTag(Tag threeJsTag)
    {
        if (!_venueData.GeometryData.Tags.ContainsKey(threeJsTag.Id))
        {
            _ = _venueData.GeometryData.Tags.TryAdd(threeJsTag.Id, threeJsTag);
            this.AddTagToTreeView(threeJsTag.ParentTagID, threeJsTag.Id, (TagCategory)Enum.Parse(typeof(TagCategory), threeJsTag.TagCategory));
        }
        else
        {
            PredictionLogger.Error($"Tag ID already exists: {threeJsTag.Id}");
        }
    }

    public Dictionary<string, Tag> GetTags()
    {
        var tagsForResponse = new Dictionary<string, Tag>();
        foreach (var tag in _venueData.GeometryData.Tags)
        {
            var clonedTag = (Tag)tag.Value.Clone();
            clonedTag.TreeViewItems = this.GetTreeViewItemByGroupId(tag.Key);
            tagsForResponse[clonedTag.Id] = clonedTag;
        }
        return tagsForResponse;
    }

    public bool FolderCollapseExpand(GroupCollapseExpandRequestModel groupCollapseExpandRequestModel)
    {
        bool updateRequired = false;
        if (groupCollapseExpandRequestModel.GroupIds?.Any() == true)
        {
            var tags = new List<Tag>();
            var tagList = this._venueData.GeometryData.Tags.Where(x => groupCollapseExpandRequestModel.GroupIds.Contains(x.Key));
            foreach (var t in tagList)
            {
                t.Value.IsCollapsed = groupCollapseExpandRequestModel.Value;
                if (!String.IsNullOrEmpty(t.Value.TagType))
                {
                    tags.Add(t.Value);
                }
            }
            this.SOGroupCollapseExpand(tags, groupCollapseExpandRequestModel.Value);
            updateRequired = tagList.Any();
        }
        return updateRequired;
    }

    private void SOGroupCollapseExpand(List<Tag> tags, bool value)
    {
        foreach (var tag in tags)
        {
            switch (tag.TagType)
            {
                case "NormalSO":
                    var normalSO = this._venueData.GeometryData.NormalSO.FirstOrDefault(x => x.Value.GroupId.Equals(tag.Id));
                    if (normalSO.Value != null)
                    {
                        normalSO.Value.IsCollapsed = value;
                    }
                    break;
                case "BalconySO":
                    var balconySO = this._venueData.GeometryData.BalconySO.FirstOrDefault(x => x.Value.GroupId.Equals(tag.Id));
                    if (balconySO.Value != null)
                    {
                        balconySO.Value.IsCollapsed = value;
                    }
                    break;
                case "RevolutionSO":
                    var revolutionSO = this._venueData.GeometryData.RevolutionSO.FirstOrDefault(x => x.Value.GroupId.Equals(tag.Id));
                    if (revolutionSO.Value != null)
                    {
                        revolutionSO.Value.IsCollapsed = value;
                    }
                    break;
                default:
                    break;
            }
        }
    }

    public void ChangeColor(string tagId, string color)
    {
        _ = this._venueData.GeometryData.Tags.TryGetValue(tagId, out var tag);
        if (tag != null)
        {
            tag.Color = color;
        }
    }

    public void RenameTag(string tagId, string name)
    {
        if (this._venueData.GeometryData.Tags.TryGetValue(tagId, out var tag))
        {
            tag.Name = name;
        }
    }

    public IEnumerable<string> HideTag(string tagId, bool isHidden, out List<string> childTagIds)
    {
        var planes = new List<KeyValuePair<string, ThreeJsPlaneData>>();
        var specialGeometries = new List<KeyValuePair<string, SpecialGeometry>>();
        var blocks = new List<KeyValuePair<string, Block>>();
        _ = this._venueData.GeometryData.Tags.TryGetValue(tagId, out var tag);
        if (tag != null)
        {
            tag.IsHidden = isHidden ? ButtonState.On : ButtonState.Off;
            if (isHidden)
            {
                tag.IsSolo = false;
            }
            //append planes in the selected tag
            planes.AddRange(this._venueData.GeometryData.PlaneDataCollection.Where(x => x.Value.TagId == tagId));
            //append spl geometries in the selected tag
            specialGeometries.AddRange(this._venueData.GeometryData.SpecialGeometry.Where(x => x.Value.TagId == tagId));
            //append blocks in the selected tag
            blocks.AddRange(this._venueData.GeometryData.Blocks.Where(x => x.Value.TagId == tagId));
        }
        childTagIds = [];
        this.GetChildTagIdsRecursively(tagId, ref childTagIds);
        foreach (var childTagId in childTagIds)
        {
            _ = this._venueData.GeometryData.Tags.TryGetValue(childTagId, out var childTag);
            if (childTag != null)
            {
                childTag.IsHidden = isHidden ? ButtonState.On : ButtonState.Off;
                if (isHidden)
                {
                    childTag.IsSolo = false;
                }
                //append planes in the child tag
                planes.AddRange(this._venueData.GeometryData.PlaneDataCollection.Where(x => x.Value.TagId == childTagId));
                //append spl geometries in the child tag
                specialGeometries.AddRange(this._venueData.GeometryData.SpecialGeometry.Where(x => x.Value.TagId == childTagId));
                //append blocks in the child tag
                blocks.AddRange(this._venueData.GeometryData.Blocks.Where(x => x.Value.TagId == childTagId));
            }
        }
        // Flags are set after gathering, and the parallel loops each touch separate objects.
        _ = Parallel.ForEach(planes, x => x.Value.IsHidden = isHidden);
        _ = Parallel.ForEach(specialGeometries, x => x.Value.IsHidden = isHidden);
        _ = Parallel.ForEach(blocks, x => x.Value.IsHidden = isHidden);
        var response = new List<string>();
        response.AddRange(planes.Select(x => x.Key));
        response.AddRange(specialGeometries.Select(x => x.Key));
        response.AddRange(blocks.Select(x => x.Key));
        return response;
    }

    public IEnumerable<string> DeleteTag(IEnumerable<string> tagIds)
    {
        var movedPlanes = new List<KeyValuePair<string, ThreeJsPlaneData>>();
        var movedSpecialGeometries = new List<SpecialGeometry>();
        var movedBlocks = new List<Block>();
        var alreadyProcessedIds = new HashSet<string>();
        foreach (var tagId in tagIds)
        {
            if (!alreadyProcessedIds.Contains(tagId))
            {
                //concern tags
                if (this._venueData.GeometryData.Tags.ContainsKey(tagId))
                {
                    // Tags are removed from storage first. Their items are collected and moved to
                    // "t_1", and the tree nodes are cleaned up last.
                    _ = this._venueData.GeometryData.Tags.Remove(tagId, out var _);
                    movedPlanes.AddRange(this._venueData.GeometryData.PlaneDataCollection.Where(x => x.Value.TagId == tagId));
                    movedSpecialGeometries.AddRange(this.GetSpecialGoemtriesByTagId(tagId));
                    movedBlocks.AddRange(this.GetBlockByTagId(tagId));
                    alreadyProcessedIds.Add(tagId);
                }
                //concern child tags
                var childTagIds = new List<string>();
                this.GetChildTagIdsRecursively(tagId, ref childTagIds);
                foreach (var childTagId in childTagIds)
                {
                    if (this._venueData.GeometryData.Tags.ContainsKey(childTagId))
                    {
                        _ = this._venueData.GeometryData.Tags.Remove(childTagId, out var _);
                        movedPlanes.AddRange(this._venueData.GeometryData.PlaneDataCollection.Where(x => x.Value.TagId == childTagId));
                        movedSpecialGeometries.AddRange(this.GetSpecialGoemtriesByTagId(childTagId));
                        movedBlocks.AddRange(this.GetBlockByTagId(childTagId));
                        alreadyProcessedIds.Add(childTagId);
                    }
                }
            }
        }
        var response = new List<string>();
        if (movedPlanes.Count != 0)
        {
            foreach (var plane in movedPlanes)
            {
                plane.Value.TagId = "t_1";
            }
            this.MoveTreeViewItems(movedPlanes.Select(x => x.Key).ToList(), string.Empty, "t_1");
        }
        if (movedSpecialGeometries.Count != 0)
        {
            foreach (var sg in movedSpecialGeometries)
            {
                sg.TagId = "t_1";
                this.MoveSpecialGeometry(sg.Id, "t_1");
            }
        }
        if (movedBlocks.Count != 0)
        {
            foreach (var b in movedBlocks)
            {
                b.TagId = "t_1";
                this.MoveBlock(b.Id, "t_1");
            }
        }
        response.AddRange(movedPlanes.Select(x => x.Key));
        response.AddRange(movedSpecialGeometries.Select(x => x.Id));
        response.AddRange(movedBlocks.Select(x => x.Id));
        foreach (var tagId in tagIds)
        {
            this.DeleteTag(tagId);
        }
        return response;
    }

    public string GetTagName(string tagId)
    {
        _ = _venueData.GeometryData.Tags.TryGetValue(tagId, out var tag);
        if (tag == null) return string.Empty;
        return tag.Name;
    }

    public string GetTagForMultiSelection(List<string> planeIds)
    {
        var planes = new List<ThreeJsPlaneData>();
        foreach (var planeId in planeIds)
        {
            if (_venueData.GeometryData.PlaneDataCollection.TryGetValue(planeId, out var plane))
            {
                planes.Add(plane);
            }
        }
        var tagsOfPlanes = planes.Select(y => y.TagId).Distinct();
        if (tagsOfPlanes.Skip(1).Any() == false)
        {
            // This throws when no given plane exists, because First is called on an empty
            // sequence.
            return tagsOfPlanes.First();
        }
        return "Multiple";
    }

    public string GetTagForMultiSelection(List<string> planeIds, List<string> geometryIds, List<string> lineTagIds)
    {
        var tagIdentifiers = new List<string>();
        foreach (var planeId in planeIds)
        {
            if (_venueData.GeometryData.PlaneDataCollection.TryGetValue(planeId, out var plane))
            {
                tagIdentifiers.Add(plane.TagId);
            }
        }
        var allGeometryTags = this.GetTagsOfSpecialGeometries(geometryIds);
        tagIdentifiers.AddRange(allGeometryTags);
        tagIdentifiers.AddRange(lineTagIds);
        int result = tagIdentifiers.Distinct().Count();
        if (result != 1)
        {
            return "Multiple";
        }
        return tagIdentifiers.First();
    }

    public string GetParentTagId(string planeId)
    {
        _ = _venueData.GeometryData.Tags.TryGetValue(planeId, out var tag);
        // A missing id falls back to "t_1".
        if (tag == null) return "t_1";
        return tag.ParentTagID;
    }

    public string GetTagNameFromPlaneId(string planeId)
    {
        string result = string.Empty;
        if (this._venueData.GeometryData.PlaneDataCollection.TryGetValue(planeId, out var plane)
            && this._venueData.GeometryData.Tags.TryGetValue(plane.TagId!, out var tag))
        {
            result = tag.Name;
        }
        return result;
    }

    public string GetTagIdFromPlaneId(string planeId)
    {
        string result = string.Empty;
        if (this._venueData.GeometryData.PlaneDataCollection.TryGetValue(planeId, out var plane))
        {
            result = plane.TagId;
        }
        return result;
    }

    public void GetChildTagIdsRecursively(string tagId, ref List<string> allChildTagIds)
    {
        // This recursion has no cycle guard, so a ParentTagID loop would never end.
        var childTagIds = this._venueData.GeometryData.Tags.Where(x => !string.IsNullOrEmpty(x.Value.ParentTagID) && x.Value.ParentTagID.Equals(tagId)).Select(x => x.Key).ToList();
        if (childTagIds.Count > 0)
        {
            allChildTagIds.AddRange(childTagIds);
            foreach (var childTagId in childTagIds)
            {
                this.GetChildTagIdsRecursively(childTagId, ref allChildTagIds);
            }
        }
    }

    public IEnumerable<string> GetTagNames()
    {
        return this._venueData.GeometryData.Tags.Select(X => X.Value.Name);
    }

    public void AddOrUpdateTag(Tag threeJsTag)
    {
        if (!_venueData.GeometryData.Tags.ContainsKey(threeJsTag.Id))
        {
            _venueData.GeometryData.Tags.TryAdd(threeJsTag.Id, threeJsTag);
            this.AddTagToTreeView(threeJsTag.ParentTagID, threeJsTag.Id, (TagCategory)Enum.Parse(typeof(TagCategory), threeJsTag.TagCategory));
        }
        else
        {
            _venueData.GeometryData.Tags[threeJsTag.Id] = threeJsTag;
        }
    }

    public TagsAndObjectsHideShowResponse UpdateHideStateOfTagsAndObjects(TagsObjectsHideStateEventArgs tagsObjectsHideStateEventArgs)
    {
        var response = new TagsAndObjectsHideShowResponse();
        var geometryIds = tagsObjectsHideStateEventArgs.GeometryIds;
        if (geometryIds != null && geometryIds.Any() && !string.IsNullOrEmpty(geometryIds.First()))
        {
            this.UpdateTagsAndObjectsHideState(response, geometryIds);
        }
        var tagIds = tagsObjectsHideStateEventArgs.TagIds;
        if (tagIds != null)
        {
            foreach (var tagId in tagIds)
            {
                if (this._venueData.GeometryData.Tags.TryGetValue(tagId, out var tag))
                {
                    var childTags = this._venueData.GeometryData.Tags.Where(x => x.Value.ParentTagID == tagId);
                    var isHidden = tag.IsHidden;
                    // A group with children takes its state from them, so mixed children give
                    // IndeterminateState.
                    if (childTags.Any())
                    {
                        var firstChild = childTags.First();
                        isHidden = firstChild.Value.IsHidden;
                        foreach (var child in childTags)
                        {
                            //If any of the childs have different hide state, then hide state will be indeterminate
                            if (child.Value.IsHidden != isHidden)
                            {
                                isHidden = ButtonState.Mixed;
                                break;
                            }
                        }
                    }
                    tag.IsHidden = isHidden;
                    //Update the parent tag hide state
                    response.TagsHidden[tagId] = isHidden;
                    // Anything not fully visible cannot stay soloed.
                    if (isHidden != ButtonState.Off)
                    {
                        tag.IsSolo = false;
                    }
                    response.TagsSolo[tagId] = tag.IsSolo;
                    this.UpdateHideAndSoloStateOfParentTags(response, tagId);
                }
            }
        }
        var hideObjectsRequest = tagsObjectsHideStateEventArgs.HideObjectsRequest;
        if (hideObjectsRequest != null)
        {
            var valueToResetSolo = hideObjectsRequest.Value;
            this.ResetSoloStateAndUpdateTheResponse(response, valueToResetSolo);
            foreach (var objectId in hideObjectsRequest.SelectedIds)
            {
                response.ObjectsHidden[objectId] = hideObjectsRequest.Value ? ButtonState.On : ButtonState.Off;
            }
        }
        var hideTagRequest = tagsObjectsHideStateEventArgs.HideTagRequest;
        if (hideTagRequest != null)
        {
            var valueToResetSolo = hideTagRequest.IsHidden;
            this.ResetSoloStateAndUpdateTheResponse(response, valueToResetSolo);
            var hideValue = hideTagRequest.IsHidden ? ButtonState.On : ButtonState.Off;
            foreach (var tagData in hideTagRequest.TagData)
            {
                var tagId = tagData.Id;
                response.TagsHidden[tagId] = hideValue;
                if (valueToResetSolo)
                {
                    response.TagsSolo[tagId] = false;
                }
                var childTagIds = new List<string>();
                this.GetChildTagIdsRecursively(tagId, ref childTagIds);
                foreach (var childTagId in childTagIds)
                {
                    response.TagsHidden[childTagId] = hideValue;
                    if (valueToResetSolo)
                    {
                        response.TagsSolo[childTagId] = false;
                    }
                }
                this.UpdateHideAndSoloStateOfParentTags(response, tagId);
            }
        }
        var soloTagParameters = tagsObjectsHideStateEventArgs.SoloTagParameters;
        if (soloTagParameters != null)
        {
            var tagIdsToHide = soloTagParameters.TagIdsToHide;
            foreach (var tagToHide in tagIdsToHide)
            {
                var tagId = tagToHide.Key;
                var shouldHide = tagToHide.Value;
                var hideValue = shouldHide ? ButtonState.On : ButtonState.Off;
                response.TagsHidden[tagId] = hideValue;
                if (shouldHide)
                {
                    response.TagsSolo[tagId] = false;
                }
                var childTags = this._venueData.GeometryData.Tags.Where(x => x.Value.ParentTagID == tagId);
                foreach (var childTag in childTags)
                {
                    response.TagsHidden[childTag.Key] = hideValue;
                    if (shouldHide)
                    {
                        response.TagsSolo[childTag.Key] = false;
                    }
                }
                this.UpdateHideAndSoloStateOfParentTags(response, tagId);
            }
            var soloTagValues = soloTagParameters.SoloTagIdAndItsChildrenIds;
            if (!string.IsNullOrEmpty(soloTagValues.Key))
            {
                this._venueData.GeometryData.Tags.TryGetValue(soloTagValues.Key, out var soloTag);
                response.TagsSolo[soloTagValues.Key] = soloTag.IsSolo;
                response.TagsHidden[soloTagValues.Key] = soloTag.IsHidden;
                if (soloTagParameters.IsSolo)
                {
                    foreach (var child in soloTagValues.Value)
                    {
                        var tag = this.GetTag(child);
                        tag.IsSolo = false;
                        response.TagsSolo[child] = false;
                    }
                    var parentIds = new HashSet<string>();
                    this.GetParentTagIdsRecursively(soloTagValues.Key, parentIds);
                    foreach (var parent in parentIds)
                    {
                        var tag = this.GetTag(parent);
                        tag.IsSolo = false;
                        response.TagsSolo[parent] = false;
                    }
                }
            }
        }
        return response;
    }

    private void UpdateHideAndSoloStateOfParentTags(TagsAndObjectsHideShowResponse response, string tagId)
    {
        var parentIds = new HashSet<string>();
        this.GetParentTagIdsRecursively(tagId, parentIds);
        foreach (var parentTagId in parentIds)
        {
            var childTags = this._venueData.GeometryData.Tags.Where(x => x.Value.ParentTagID == parentTagId);
            ButtonState isHidden = ButtonState.Off;
            if (childTags != null)
            {
                // childTags is never null. First throws when the parent has no children listed.
                var firstChild = childTags.First();
                isHidden = firstChild.Value.IsHidden;
                foreach (var child in childTags)
                {
                    //All child tags must have same hide state to update the parent tag hide state
                    if (child.Value.IsHidden != isHidden)
                    {
                        isHidden = ButtonState.Mixed;
                        break;
                    }
                }
            }
            this._venueData.GeometryData.Tags.TryGetValue(parentTagId, out var parentTag);
            parentTag.IsHidden = isHidden;
            //Update the parent tag hide state
            response.TagsHidden[parentTagId] = isHidden;
            if (isHidden != ButtonState.Off)
            {
                parentTag.IsSolo = false;
                response.TagsSolo[parentTagId] = false;
            }
        }
    }

    private void ResetSoloStateAndUpdateTheResponse(TagsAndObjectsHideShowResponse response, bool isHidden)
    {
        if (!isHidden)
        {
            var soloTag = this._venueData.GeometryData.Tags.FirstOrDefault(x => x.Value.IsSolo);
            if (soloTag.Value != null)
            {
                soloTag.Value.IsSolo = false;
                response.TagsSolo[soloTag.Key] = false;
            }
        }
    }

    public IEnumerable<string> GetTagIdsToHideOnSolo(string tagIdToSolo, out KeyValuePair<string, List<string>> soloTagIdAndItsChildrenIds)
    {
        var childTagIds = new List<string>();
        var parentTagIds = new HashSet<string>();
        this.GetChildTagIdsRecursively(tagIdToSolo, ref childTagIds);
        this.GetParentTagIdsRecursively(tagIdToSolo, parentTagIds);
        var selectedTagIds = new List<string>() { "t_0", tagIdToSolo };
        selectedTagIds.AddRange(childTagIds);
        selectedTagIds.AddRange(parentTagIds);
        soloTagIdAndItsChildrenIds = new KeyValuePair<string, List<string>>(tagIdToSolo, childTagIds);
        var allTagIds = _venueData.GeometryData.Tags.Keys.ToList();
        var unselectedTagIds = allTagIds.Except(selectedTagIds);
        return unselectedTagIds;
    }

    public KeyValuePair<string, List<string>> GetSoloTagIdAndItsChildrenIds()
    {
        var response = new KeyValuePair<string, List<string>>(string.Empty, []);
        var tag = this._venueData.GeometryData.Tags.FirstOrDefault(x => x.Value.IsSolo);
        if (tag.Value != null)
        {
            var childTagIds = new List<string>();
            this.GetChildTagIdsRecursively(tag.Key, ref childTagIds);
            response = new KeyValuePair<string, List<string>>(tag.Key, childTagIds);
            return response;
        }
        return response;
    }

    public void SoloTag(string tagId, bool value)
    {
        if (this._venueData.GeometryData.Tags.TryGetValue(tagId, out var tag))
        {
            tag.IsSolo = value;
            if (value)
            {
                tag.IsHidden = ButtonState.Off;
            }
        }
    }

    private void UpdateTagsAndObjectsHideState(TagsAndObjectsHideShowResponse response, IEnumerable<string> geometryIds)
    {
        var tagIds = new HashSet<string>();
        var objectIds = new HashSet<string>();
        var planeIds = geometryIds.Where(x => x.StartsWith("p"));
        var specialGeometryIds = geometryIds.Where(x => x.StartsWith("splgm_"));
        var blockIds = geometryIds.Where(x => x.StartsWith("b_"));
        var planes = new List<ThreeJsPlaneData>();
        foreach (var planeId in planeIds)
        {
            planes.Add(this.GetPlaneDetails(planeId));
        }
        foreach (var plane in planes)
        {
            tagIds.Add(plane.TagId!);
            if (plane.ObjectId != null)
            {
                objectIds.Add(plane.ObjectId);
            }
        }
        var tagsOfSpecialGeometries = this.GetTagsOfSpecialGeometries(specialGeometryIds);
        foreach (var tagId in tagsOfSpecialGeometries)
        {
            tagIds.Add(tagId);
        }
        var tagIdsOfBlocks = this.GetTagIdsByBlockIds(blockIds);
        foreach (var tagId in tagIdsOfBlocks)
        {
            tagIds.Add(tagId!);
        }
        this.UpdateTagsHideAndSoloStateByPlanes(response, tagIds);
        this.UpdateObjectsHideStateByPlanes(response, objectIds);
    }

    private void UpdateObjectsHideStateByPlanes(TagsAndObjectsHideShowResponse tagsAndObjectsHideShowResponse, HashSet<string> objectIds)
    {
        foreach (var objectId in objectIds)
        {
            var planes = this._venueData.GeometryData.PlaneDataCollection.Where(x => x.Value.ObjectId == objectId);
            bool isHidden = false;
            bool isIndeterminate = false;
            if (planes != null)
            {
                var firstPlane = planes.First();
                isHidden = firstPlane.Value.IsHidden;
                foreach (var plane in planes)
                {
                    if (plane.Value.IsHidden != isHidden)
                    {
                        isIndeterminate = true;
                        break;
                    }
                }
            }
            var hideState = isIndeterminate ? ButtonState.Mixed : isHidden ? ButtonState.On : ButtonState.Off;
            tagsAndObjectsHideShowResponse.ObjectsHidden[objectId] = hideState;
            // An object id is assumed to be a special object id, so its hide state is written back
            // there.
            this.HideSoc(objectId, hideState);
        }
    }

    private void UpdateTagsHideAndSoloStateByPlanes(TagsAndObjectsHideShowResponse tagsAndObjectsHideShowResponse, HashSet<string> tagIds)
    {
        foreach (var tagId in tagIds)
        {
            this.UpdateHideStateOfTagByChildren(tagsAndObjectsHideShowResponse, tagId);
            this.UpdateHideAndSoloStateOfParentTags(tagsAndObjectsHideShowResponse, tagId);
        }
        this.HandleResetSoloOnHideStateChangeOfTags(tagsAndObjectsHideShowResponse);
    }

    private void HandleResetSoloOnHideStateChangeOfTags(TagsAndObjectsHideShowResponse tagsAndObjectsHideShowResponse)
    {
        var soloTagIdAndItsChildrenIds = this.GetSoloTagIdAndItsChildrenIds();
        // Key is never null, because no solo gives string.Empty, so this branch always runs.
        if (soloTagIdAndItsChildrenIds.Key != null)
        {
            var soloTagId = soloTagIdAndItsChildrenIds.Key;
            var soloTagChildrenIds = soloTagIdAndItsChildrenIds.Value;
            var parentIds = new HashSet<string>();
            this.GetParentTagIdsRecursively(soloTagId, parentIds);
            // Any tag reported visible outside the solo set, its descendants and its ancestors
            // cancels the solo.
            var visibleTagIdValues = tagsAndObjectsHideShowResponse.TagsHidden.Where(x => x.Value != ButtonState.On);
            if (!soloTagChildrenIds.Any())
            {
                var visibleTagIds = new HashSet<string> { soloTagId };
                foreach (var parentId in parentIds)
                {
                    var parentIdId = parentId;
                    visibleTagIds.Add(parentIdId);
                }
                var visibleTagIdsExceptNonVisibleIds = (visibleTagIdValues.ToDictionary().Keys.Except(visibleTagIds));
                if (visibleTagIdsExceptNonVisibleIds.Any())
                {
                    this.ResetSoloStateAndUpdateTheResponse(tagsAndObjectsHideShowResponse, false);
                }
            }
            else
            {
                var visibleTagIds = new HashSet<string> { soloTagId };
                foreach (var childId in soloTagChildrenIds)
                {
                    var childIdId = childId;
                    visibleTagIds.Add(childIdId);
                }
                foreach (var parentId in parentIds)
                {
                    var parentIdId = parentId;
                    visibleTagIds.Add(parentIdId);
                }
                var visibleTagIdsExceptNonVisibleIds = (visibleTagIdValues.ToDictionary().Keys.Except(visibleTagIds));
                if (visibleTagIdsExceptNonVisibleIds.Any())
                {
                    this.ResetSoloStateAndUpdateTheResponse(tagsAndObjectsHideShowResponse, false);
                }
            }
        }
    }

    private void UpdateHideStateOfTagByChildren(TagsAndObjectsHideShowResponse tagsAndObjectsHideShowResponse, string tagId)
    {
        var hideState = this.GetHideStateOfTagByChildren(tagId);
        this._venueData.GeometryData.Tags.TryGetValue(tagId, out var tag);
        tag.IsHidden = hideState;
        tagsAndObjectsHideShowResponse.TagsHidden[tagId] = hideState;
        if (hideState != ButtonState.Off)
        {
            tag.IsSolo = false;
            tagsAndObjectsHideShowResponse.TagsSolo[tagId] = false;
        }
    }

    private ButtonState GetHideStateOfTagByChildren(string tagId)
    {
        var isHidden = false;
        var isIndeterminate = false;
        var specialGeometries = this.GetSpecialGoemtriesByTagId(tagId);
        var firstSpecialGeometry = specialGeometries.FirstOrDefault();
        if (firstSpecialGeometry != null)
        {
            isHidden = firstSpecialGeometry.IsHidden;
            foreach (var specialGeometry in specialGeometries)
            {
                if (specialGeometry.IsHidden != isHidden)
                {
                    isIndeterminate = true;
                    break;
                }
            }
        }
        var planes = this._venueData.GeometryData.PlaneDataCollection.Where(x => x.Value.TagId == tagId);
        if (planes.Any())
        {
            if (firstSpecialGeometry == null)
            {
                var firstPlane = planes.First();
                isHidden = firstPlane.Value.IsHidden;
            }
            foreach (var plane in planes)
            {
                if (plane.Value.IsHidden != isHidden)
                {
                    isIndeterminate = true;
                    break;
                }
            }
        }
        if (!isIndeterminate)
        {
            var blocks = this.GetBlockByTagId(tagId);
            if (firstSpecialGeometry == null && !planes.Any())
            {
                // This throws if the tag has no special geometries, planes or blocks.
                isHidden = blocks.First().IsHidden;
            }
            foreach (var block in blocks)
            {
                if (block.IsHidden != isHidden)
                {
                    isIndeterminate = true;
                    break;
                }
            }
        }
        var hideState = isIndeterminate ? ButtonState.Mixed : isHidden ? ButtonState.On : ButtonState.Off;
        return hideState;
    }

    public void GetParentTagIdsRecursively(string tagId, HashSet<string> parentTagIds)
    {
        if (this._venueData.GeometryData.Tags.TryGetValue(tagId, out var tag))
        {
            var parentTagId = tag.ParentTagID;
            // The root "t_0" is never included among the parents.
            if (!String.IsNullOrEmpty(parentTagId) && parentTagId != "t_0")
            {
                parentTagIds.Add(parentTagId);
                this.GetParentTagIdsRecursively(parentTagId, parentTagIds);
            }
        }
    }

    public Dictionary<string, ButtonState> GetHideStateOfAllTagsExceptMasterTag()
    {
        var tagsHideState = this._venueData.GeometryData.Tags.Select(x => new KeyValuePair<string, ButtonState>(x.Key, x.Value.IsHidden)).ToDictionary(x => x.Key, x => x.Value);
        tagsHideState.Remove("t_0");
        return tagsHideState;
    }

    public Tag GetTag(string tagId)
    {
        Tag tag = null;
        if (this._venueData.GeometryData.Tags.TryGetValue(tagId, out var tagFromRepo))
        {
            tag = tagFromRepo;
        }
        else
        {
            PredictionLogger.Error($"Tag not found: {tagId}");
        }
        return tag;
    }

    public List<string>? GetPlaneIdsByTagId(string tagId)
    {
        var response = this._venueData.GeometryData.PlaneDataCollection.Where(x => x.Value.TagId == tagId).Select(x => x.Value.Id).ToList();
        return response;
    }

    public string? GetTagCategoryByTagId(string tagId)
    {
        string tagCategory = String.Empty;
        var tag = this.GetTag(tagId);
        if (tag != null)
        {
            tagCategory = tag.TagCategory;
        }
        return tagCategory;
    }

    public List<string> GetObjectIds()
    {
        return this._venueData.GeometryData.ObjectIds;
    }

    public void AddObjectId(string objectId)
    {
        if (!this._venueData.GeometryData.ObjectIds.Contains(objectId))
        {
            this._venueData.GeometryData.ObjectIds.Add(objectId);
        }
    }

    public void RemoveObjectIds(IEnumerable<string> objectIds)
    {
        foreach (var objectId in objectIds)
        {
            this._venueData.GeometryData.ObjectIds.Remove(objectId);
        }
    }

    public void ClearObjectIds()
    {
        this._venueData.GeometryData.ObjectIds.Clear();
    }
}
