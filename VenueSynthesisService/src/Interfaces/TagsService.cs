/*
 * Maintains a tree of tags and folders for a venue. It creates, names, renames, recolours, hides,
 * deletes, moves and solos them, and reassigns planes, blocks and special geometries to tags. Most
 * calls go straight to the venue data access; this class adds name numbering, routing of ids by
 * prefix, and solo bookkeeping. Solo has state: `_preSoloHideStateOfTags` is filled when solo is
 * first turned on and read back when solo is turned off, and only ClearPreSoloHideStateOfTags
 * empties it. Both hide paths remove probes from the affected plane ids.
 */
using System.Linq;
using System.Reflection;
using PredictionDTO;
using PredictionDTO.FEResponse;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Groups;
using PredictionDTO.RequestsDTO;
using PredictionDTO.Tags;
using PredictionDTO.Venue;
using Utilities;
using Infrastructure;
using VenueSynthesisDataAccess.Interfaces.Venue;

namespace VenueSynthesisService.Interfaces;

public class TagsService : ITagsService
{
    private readonly IVSVenueDataAccess _tagsData;
    private readonly IProbesService _probesService;
    private readonly IGeometryService _geometryService;
    private readonly ISpecialObjectService _specialObjectService;
    private readonly ILinesBlockService _linesBlockService;
    private readonly ISpecialGeometryService _specialGeometryService;
    /// <summary>
    /// Hide state of every tag taken when solo is turned on, kept so turning solo off can put it
    /// back; entries are overwritten when solo is turned on with no tag soloed and only cleared by
    /// ClearPreSoloHideStateOfTags.
    /// </summary>
    private Dictionary<string, ButtonState> _preSoloHideStateOfTags = new ();

    public TagsService(IVSVenueDataAccess tagsData,
        IProbesService probesService,
        IGeometryService geometryService,
        ISpecialObjectService specialObjectService,
        ILinesBlockService linesBlockService,
        ISpecialGeometryService specialGeometryService)
    {
        _tagsData = tagsData;
        _probesService = probesService;
        _geometryService = geometryService;
        _specialObjectService = specialObjectService;
        _linesBlockService = linesBlockService;
        _specialGeometryService = specialGeometryService;
    }

    public void AddMasterTag()
    {
        _tagsData.AddMasterTag();
    }

    /// <summary>
    /// Stores the fixed Untagged folder built by GetUntaggedTag, whose id is "t_1".
    /// </summary>
    public void AddUntaggedTag()
    {
        var untaggedTag = GetUntaggedTag();
        _tagsData.AddTag(untaggedTag);
    }

    /// <summary>
    /// Builds and stores one tag or folder with the next free id and a numbered default name. The
    /// new item always starts unhidden. The response holds only that item, keyed by its id.
    /// </summary>
    public CreateTagOrFolderResponse CreateTagOrFolderTransaction(CreateTagRequest createTagRequest, out Tag newTag,
        out bool isTag)
    {
        // Any category string other than TagCategory.TAG is handled as a folder, so it gets a
        // "Folder N" name and no colour.
        isTag = createTagRequest.TagCategory == TagCategory.TAG.ToString();
        var id = _tagsData.GetNextTagId();
        var name = GetNextTagOrFolderName(createTagRequest.TagCategory);
        // Colours are drawn from TagColorPicker only for tags, so creating folders does not use up
        // picker colours.
        var color = isTag ? TagColorPicker.GetNextColor() : string.Empty;

        // A null or empty ParentId places the item under "t_0".
        var tag = new Tag
        {
            Id = id,
            Name = name,
            ParentTagID = string.IsNullOrEmpty(createTagRequest.ParentId) ? "t_0" : createTagRequest.ParentId,
            Color = color,
            TagCategory = createTagRequest.TagCategory,
            IsHidden = ButtonState.Off
        };

        newTag = tag;

        _tagsData.AddTag(tag);

        var tags = new Dictionary<string, Tag> { [tag.Id] = tag };
        var response = new CreateTagOrFolderResponse { Tags = tags };

        return response;
    }

    /// <summary>
    /// Only one source list is used, in priority order: TagIds, then ObjectIds, then GeometryIds. A
    /// later list is ignored whenever an earlier one is non-empty. Each item found gets its
    /// "tagName" property set to newTagId. isTagEmpty stays true unless at least one plane, block
    /// or special geometry was moved. Tags in the response are refetched in every case.
    /// </summary>
    public UpdateTagResponse AssignSelectedGeometriesToNewTag(CreateTagRequest createTagRequest, string newTagId,
        out bool isTagEmpty)
    {
        var updateTagResponse = new UpdateTagResponse();
        updateTagResponse.TargetTagId = newTagId;

        isTagEmpty = true;

        if (createTagRequest.TagIds.Count > 0)
        {
            // Planes are collected from the requested tags and all their descendant tags. Blocks
            // and special geometries are looked up with the requested ids as passed.
            var impactedPlaneIds = GetPlanesInTags(createTagRequest.TagIds);
            if (impactedPlaneIds.Count > 0)
            {
                _geometryService.UpdateBulkPlanePropertyTransaction(impactedPlaneIds, "tagName", newTagId);
                updateTagResponse.ImpactedPlaneIds = impactedPlaneIds;
                updateTagResponse.ImpactedTagId = newTagId;

                isTagEmpty = false;
            }

            var impactedBlockIds = _linesBlockService.GetBlockIdsByTagIds(createTagRequest.TagIds);
            if (impactedBlockIds.Count > 0)
            {
                _linesBlockService.UpdateBlockProperty(impactedBlockIds, "tagName", newTagId);

                isTagEmpty = false;
                updateTagResponse.ImpactedBlockIds = impactedBlockIds;
            }

            var impactedSpecialGeometryIds =
                _geometryService.GetSpecialGeometryIdsByTagIds(createTagRequest.TagIds);
            if (impactedSpecialGeometryIds.Count > 0)
            {
                _specialGeometryService.UpdateSpatPropertyTransaction(impactedSpecialGeometryIds,
                    "tagName", newTagId);

                isTagEmpty = false;
                updateTagResponse.ImpactedSpecialGeometryIds = impactedSpecialGeometryIds;
            }
        }
        else if (createTagRequest.ObjectIds.Count > 0)
        {
            // ImpactedObjectIds is set only when the objects contain at least one plane or image.
            var impactedPlaneIds =
                _specialObjectService.GetPlanesAndImagesInsideObjects(createTagRequest.ObjectIds);
            if (impactedPlaneIds.Count > 0)
            {
                _geometryService.UpdateBulkPlanePropertyTransaction(impactedPlaneIds, "tagName", newTagId);
                updateTagResponse.ImpactedPlaneIds = impactedPlaneIds;
                updateTagResponse.ImpactedObjectIds = createTagRequest.ObjectIds;

                isTagEmpty = false;
            }
        }
        else if (createTagRequest.GeometryIds.Count > 0)
        {
            // Ids are routed by prefix: "p" for planes, "splgm_" for special geometries, "b_" for
            // blocks. For example, ["p_3","b_2","splgm_1","x_9"] moves one item of each kind, and
            // "x_9" matches no prefix and is ignored.
            var planeIds = createTagRequest.GeometryIds.Where(x => x.StartsWith("p")).ToList();
            var spatIds = createTagRequest.GeometryIds.Where(x => x.StartsWith("splgm_")).ToList();
            var blockIds = createTagRequest.GeometryIds.Where(x => x.StartsWith("b_")).ToList();

            if (blockIds.Count > 0)
            {
                _linesBlockService.UpdateBlockProperty(blockIds, "tagName", newTagId);

                isTagEmpty = false;
            }

            if (spatIds.Count > 0)
            {
                _specialGeometryService.UpdateSpatPropertyTransaction(spatIds, "tagName", newTagId);

                isTagEmpty = false;
            }

            if (planeIds.Count > 0)
            {
                _geometryService.UpdateBulkPlanePropertyTransaction(planeIds, "tagName", newTagId);
                isTagEmpty = false;
            }

            // In this branch all three lists are set, even when empty. The other branches leave a
            // list unset when nothing of that kind was found.
            updateTagResponse.ImpactedBlockIds = blockIds;
            updateTagResponse.ImpactedSpecialGeometryIds = spatIds;
            updateTagResponse.ImpactedPlaneIds = planeIds;
        }

        updateTagResponse.Tags = _geometryService.GetTags();

        return updateTagResponse;
    }

    /// <summary>
    /// Expands each requested tag into its descendant tags, adds the requested ids themselves and
    /// removes duplicates before querying planes. For example, ["t_2"] with children t_3 and t_4
    /// queries ["t_3","t_4","t_2"].
    /// </summary>
    private List<string> GetPlanesInTags(List<string> args)
    {
        var tagIds = new List<string>();

        foreach (var tagId in args)
        {
            // A fresh list is made for each tag because GetChildTagIdsRecursively fills it through
            // ref.
            var childTagIds = new List<string>();
            _geometryService.GetChildTagIdsRecursively(tagId, ref childTagIds);
            tagIds.AddRange(childTagIds);
        }

        tagIds.AddRange(args);

        return _geometryService.GetPlanesInTags(tagIds.Distinct().ToList());
    }

    /// <summary>
    /// A single item takes the name unchanged. Several items take the name plus a space and a
    /// 1-based counter in request order, so "Zone" over three tags gives "Zone 1", "Zone 2" and
    /// "Zone 3". An empty TagData falls into the loop and renames nothing.
    /// </summary>
    public void RenameTagOrFolderTransaction(RenameTagRequest renameTagRequest)
    {
        if (renameTagRequest.TagData.Count == 1)
        {
            _tagsData.RenameTag(renameTagRequest.TagData[0].Id, renameTagRequest.Name);
        }
        else
        {
            int count = 1;
            foreach (var item in renameTagRequest.TagData)
            {
                string name = renameTagRequest.Name + " " + count;
                _tagsData.RenameTag(item.Id, name);
                count++;
            }
        }
    }

    /// <summary>
    /// Each tag is hidden or shown through the data layer, which returns the ids it affected. The
    /// cascaded tag ids reported by HideTag are discarded here.
    /// </summary>
    public List<string> HideTagOrFolderTransaction(HideTagRequest hideTagRequest)
    {
        var impactedIds = new List<string>();

        foreach (var item in hideTagRequest.TagData)
        {
            IEnumerable<string> ids = _tagsData.HideTag(item.Id, hideTagRequest.IsHidden, out _);
            impactedIds.AddRange(ids);
        }

        // Probes are removed from every affected id starting with "p", whether the request hides
        // or shows.
        _probesService.RemoveAllProbesOnPlane(impactedIds.Where(x => x.StartsWith("p")));

        return impactedIds;
    }

    /// <summary>
    /// The data layer returns the ids of items held by the deleted tags, and these are split by
    /// prefix as in AssignSelectedGeometriesToNewTag. TargetTagId is "t_1", the id GetUntaggedTag
    /// gives the Untagged folder.
    /// </summary>
    public UpdateTagResponse DeleteTagOrFolderTransaction(IEnumerable<string> tagIds)
    {
        var planeIds = _tagsData.DeleteTag(tagIds);

        var updateTagResponse = new UpdateTagResponse
        {
            ImpactedPlaneIds = planeIds.Where(x => x.StartsWith("p")),
            ImpactedSpecialGeometryIds = planeIds.Where(x => x.StartsWith("splgm_")),
            ImpactedBlockIds = planeIds.Where(x => x.StartsWith("b_")),
            TargetTagId = "t_1",
            Tags = _geometryService.GetTags()
        };

        return updateTagResponse;
    }

    /// <summary>
    /// Any exception from the data layer is logged and reported as false instead of being thrown.
    /// </summary>
    public bool FolderCollapseExpandTransaction(GroupCollapseExpandRequestModel groupCollapseExpandRequestModel)
    {
        var result = false;

        try
        {
            result = _tagsData.FolderCollapseExpand(groupCollapseExpandRequestModel);
        }
        catch (Exception e)
        {
            PredictionLogger.Error(e, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
        }

        return result;
    }

    public void ChangeColorTransaction(TagColorRequest tagColorRequest)
    {
        _tagsData.ChangeColor(tagColorRequest.Id, tagColorRequest.Color);
    }

    public string GetTagName(string tagId)
    {
        return _tagsData.GetTagName(tagId);
    }

    public string GetTagForMultiSelection(List<string> planeIds)
    {
        return _tagsData.GetTagForMultiSelection(planeIds);
    }

    /// <summary>
    /// Block ids are first turned into their tags' ids, so the data layer chooses one tag for the
    /// mixed selection from tag ids, not block ids.
    /// </summary>
    public string GetTagForMultiSelection(List<string> planeIds, List<string> geometryIds, List<string> blockIds)
    {
        var blockTagIds = _tagsData.GetTagIdsByBlockIds(blockIds);
        return _tagsData.GetTagForMultiSelection(planeIds, geometryIds, blockTagIds);
    }

    public bool MoveTreeViewItemsTransaction(MoveTreeViewItemsRequestModel moveTreeViewItemsRequestModel)
    {
        return _tagsData.MoveTreeViewItems(moveTreeViewItemsRequestModel);
    }

    public Dictionary<string, LinkedList<TreeViewItem>> GetTreeViewItemsRepository()
    {
        return _tagsData.GetTreeViewItemsRepository();
    }

    public string GetParentTagId(string deletedTagId)
    {
        return _tagsData.GetParentTagId(deletedTagId);
    }

    public string GetTagNameFromPlaneId(string planeId)
    {
        return _tagsData.GetTagNameFromPlaneId(planeId);
    }

    public string GetTagIdFromPlaneId(string planeId)
    {
        return _tagsData.GetTagIdFromPlaneId(planeId);
    }

    public List<string> GetPlaneIdsByTagId(string tagId)
    {
        return _tagsData.GetPlaneIdsByTagId(tagId);
    }

    /// <summary>
    /// With a null threeJS, no tags or object ids are fetched and the response wraps the null.
    /// </summary>
    public ThreeJsDataResponseDTO UpdateTagsInThreeJs(ThreeJs threeJS, string eventType, string status,
        string statusMessage, string requestId)
    {
        if (threeJS != null)
        {
            threeJS.Tags = _tagsData.GetTags();
            threeJS.ObjectIds = _tagsData.GetObjectIds();
        }

        var response = new ThreeJsDataResponseDTO(
            threeJS, eventType, status, statusMessage, requestId);

        return response;
    }

    public KeyValuePair<string, List<string>> GetSoloTagAndItsChildIds()
    {
        return _tagsData.GetSoloTagIdAndItsChildrenIds();
    }

    public void SoloTag(string tagId, bool isSolo)
    {
        _tagsData.SoloTag(tagId, isSolo);
    }

    /// <summary>
    /// When a tag is created under parentTagId, turns solo off if the parent lies outside the
    /// soloed subtree. In that case it returns IsSolo false and the former solo tag with its
    /// children. It then records, for every descendant of the parent that is a TAG, whether it is
    /// hidden (true when IsHidden is On). Folders and ids with no stored tag are skipped.
    /// </summary>
    public SoloTagParameters ResetSoloOnCreateNewTag(string parentTagId)
    {
        var soloTagParameters = new SoloTagParameters();
        var soloTagIdAndItsChildrenIds = GetSoloTagAndItsChildIds();

        var clearSolo = IsClearSoloRequired(parentTagId, soloTagIdAndItsChildrenIds);

        if (clearSolo)
        {
            SoloTag(soloTagIdAndItsChildrenIds.Key, false);
            soloTagParameters.IsSolo = false;
            soloTagParameters.SoloTagIdAndItsChildrenIds = soloTagIdAndItsChildrenIds;
        }

        if (!string.IsNullOrEmpty(parentTagId))
        {
            var childTagIds = new List<string>();
            _tagsData.GetChildTagIdsRecursively(parentTagId, ref childTagIds);

            foreach (var childTagId in childTagIds)
            {
                var childTag = _tagsData.GetTag(childTagId);

                if (childTag != null)
                {
                    if (childTag.TagCategory == TagCategory.TAG.ToString())
                    {
                        soloTagParameters.TagIdsToHide.Add(childTagId, childTag.IsHidden == ButtonState.On);
                    }
                }
            }
        }

        return soloTagParameters;
    }

    /// <summary>
    /// Decision table: with no solo active it returns false. With a solo active and an empty parent
    /// it returns true. It returns false when the parent is the soloed tag, or when any id
    /// collected by GetParentTagIdsRecursively belongs to a soloed tag. Otherwise it returns true.
    /// For example, with t_5 soloed and a new tag under t_7 whose ancestors include t_5, solo is
    /// kept.
    /// </summary>
    private bool IsClearSoloRequired(string parentTagId,
        KeyValuePair<string, List<string>> soloTagAndChildIds)
    {
        var clearSolo = true;

        if (!string.IsNullOrEmpty(soloTagAndChildIds.Key))
        {
            if (!string.IsNullOrEmpty(parentTagId))
            {
                if (soloTagAndChildIds.Key == parentTagId)
                {
                    clearSolo = false;
                }
                else
                {
                    var parentTagIds = new HashSet<string>();
                    _tagsData.GetParentTagIdsRecursively(parentTagId, parentTagIds);

                    foreach (var id in parentTagIds)
                    {
                        var tag = _tagsData.GetTag(id);

                        if (tag.IsSolo)
                        {
                            clearSolo = false;

                            break;
                        }
                    }
                }
            }
        }
        else
        {
            clearSolo = false;
        }

        return clearSolo;
    }

    /// <summary>
    /// Turning solo on hides the tags the data layer names, then forces the soloed tag and its
    /// descendants visible, overriding any earlier entry. Turning solo off reapplies the snapshot's
    /// On and Off states. The snapshot is not cleared here.
    /// </summary>
    public List<string> SoloTagOrFolderTransaction(SoloTagRequest soloTagRequest,
        out Dictionary<string, bool> tagIdsToHide,
        out KeyValuePair<string, List<string>> soloTagIdAndItsChildrenIds)
    {
        tagIdsToHide = new Dictionary<string, bool>();
        var impactedIds = new List<string>();

        var tagId = soloTagRequest.TagData.Id;
        // On solo off this placeholder, the requested tag with an empty child list, is what the
        // caller receives.
        soloTagIdAndItsChildrenIds = new KeyValuePair<string, List<string>>(tagId, new List<string>());
        var isSolo = soloTagRequest.IsSolo;

        if (isSolo)
        {
            // The snapshot is taken only when no tag is soloed yet, so moving solo from one tag to
            // another keeps the first pre-solo state. The check must run before SoloTag below,
            // because after that call a solo tag always exists.
            if (string.IsNullOrEmpty(GetSoloTagAndItsChildIds().Key))
            {
                StorePreSoloHideStateOfTags();
            }
            _tagsData.SoloTag(tagId, isSolo);

            // The out value from the data layer replaces the placeholder pair set above.
            var tagIdsToHideOnSolo = _tagsData.GetTagIdsToHideOnSolo(tagId,
                out soloTagIdAndItsChildrenIds);

            foreach (var id in tagIdsToHideOnSolo)
            {
                tagIdsToHide[id] = true;
            }

            // Set IsHidden value as False for Soloed tags
            tagIdsToHide[soloTagIdAndItsChildrenIds.Key] = false;

            // Set IsHidden value as False for the Solo tags' decendents
            foreach (var descendentTagId in soloTagIdAndItsChildrenIds.Value)
            {
                tagIdsToHide[descendentTagId] = false;
            }

            impactedIds = UpdateHideStateOfTagsOnSolo(tagIdsToHide);
        }
        else
        {
            _tagsData.SoloTag(tagId, isSolo);

            foreach (var tagIdIsHideParameters in _preSoloHideStateOfTags)
            {
                // Mixed entries map to neither true nor false, so they are left out of the
                // dictionary and are not set directly.
                if (tagIdIsHideParameters.Value != ButtonState.Mixed)
                {
                    var isHide = tagIdIsHideParameters.Value == ButtonState.On;
                    tagIdsToHide[tagIdIsHideParameters.Key] = isHide;
                }
            }

            impactedIds = UpdateHideStateOfTagsOnSolo(tagIdsToHide);
        }

        return impactedIds;
    }

    /// <summary>
    /// Entries are written by key without clearing first, so a tag absent from a newer snapshot
    /// keeps its older value. The master tag is never included.
    /// </summary>
    private void StorePreSoloHideStateOfTags()
    {
        var hideStateOfTags = _tagsData.GetHideStateOfAllTagsExceptMasterTag();

        foreach (var hideStateOfTag in hideStateOfTags)
        {
            _preSoloHideStateOfTags[hideStateOfTag.Key] = hideStateOfTag.Value;
        }
    }

    public void ClearPreSoloHideStateOfTags()
    {
        _preSoloHideStateOfTags.Clear();
    }

    public string GetTagCategoryByTagId(string tagId)
    {
        return _tagsData.GetTagCategoryByTagId(tagId);
    }

    public Tag GetTag(string tagId)
    {
        return _tagsData.GetTag(tagId);
    }

    /// <summary>
    /// Applies each entry through HideTag but skips tags that an earlier call reported as cascaded.
    /// If folder f is processed before its child c and its hide cascades to c, c's own entry is
    /// skipped even if it asked for false. The order in which the dictionary enumerates entries
    /// therefore decides the outcome. Probes are then removed from affected plane ids.
    /// </summary>
    private List<string> UpdateHideStateOfTagsOnSolo(Dictionary<string, bool> hideStateByTagIds)
    {
        var impactedIds = new List<string>();
        var hiddenTagIds = new HashSet<string>();

        foreach (var hideStateByTagId in hideStateByTagIds)
        {
            if (!hiddenTagIds.Contains(hideStateByTagId.Key))
            {
                IEnumerable<string> ids = _tagsData.HideTag(hideStateByTagId.Key, hideStateByTagId.Value,
                    out var cascadedHiddenTagIds);
                impactedIds.AddRange(ids);
                hiddenTagIds.UnionWith(cascadedHiddenTagIds);
            }
        }

        _probesService.RemoveAllProbesOnPlane(impactedIds.Where(x => x.StartsWith("p")));

        return impactedIds;
    }

    /// <summary>
    /// Produces "Tag N" for the TAG category and "Folder N" for any other. N is one more than the
    /// largest number found among existing names with the same prefix.
    /// </summary>
    private string GetNextTagOrFolderName(string tagCategory)
    {
        IEnumerable<string> tagNames = _tagsData.GetTagNames();

        if (tagCategory == TagCategory.TAG.ToString())
        {
            const string tag = "Tag ";
            var tagsList = tagNames.Where(x => x.StartsWith(tag));

            return tag + GetNextIndex(tagsList);
        }

        const string folder = "Folder ";
        var foldersList = tagNames.Where(x => x.StartsWith(folder));

        return folder + GetNextIndex(foldersList);
    }

    /// <summary>
    /// Takes the second space-separated word of each name and keeps those that parse as integers.
    /// The result is the maximum plus 1, or 1 when none parse. For example, "Tag 2", "Tag 7" and
    /// "Tag x" give 8; gaps such as 3 to 6 are never refilled.
    /// </summary>
    private int GetNextIndex(IEnumerable<string> names)
    {
        var nextIndex = 1;

        var nums = new List<int>();

        foreach (var name in names)
        {
            var nameArr = name.Split(' ');
            // Callers pass only names starting with a prefix that ends in a space, so Split always
            // yields at least two parts and index 1 exists.
            var numberPart = nameArr[1];

            if (int.TryParse(numberPart, out var number))
            {
                nums.Add(number);
            }
        }

        if (nums.Any())
        {
            nextIndex = nums.Max() + 1;
        }

        return nextIndex;
    }

    /// <summary>
    /// The Untagged folder always has id "t_1" and sits under "t_0", with the picker's untagged
    /// colour and FOLDER category. IsHidden is left at its default.
    /// </summary>
    private Tag GetUntaggedTag()
    {
        var tag = new Tag
        {
            Id = "t_1",
            Name = "Untagged",
            ParentTagID = "t_0",
            Color = TagColorPicker.GetUntaggedColor(),
            TagCategory = TagCategory.FOLDER.ToString()
        };

        return tag;
    }

    public string GetNextTagId()
    {
        return _tagsData.GetNextTagId();
    }
}
