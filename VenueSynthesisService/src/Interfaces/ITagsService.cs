using Infrastructure;
using PredictionDTO.FEResponse;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Groups;
using PredictionDTO.Projects;
using PredictionDTO.RequestsDTO;
using PredictionDTO.Tags;
using PredictionDTO.Venue;
using System.Collections.Generic;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// Interface for the master tag service
    /// </summary>
    public interface ITagsService
    {
        /// <summary>
        /// Adds master tag 
        /// </summary>
        void AddMasterTag();
        /// <summary>
        /// Adds untagged tag
        /// </summary>
        void AddUntaggedTag();

        /// <summary>
        /// Creates tag with provided name
        /// </summary>
        /// <param name="createTagRequest"></param>
        public CreateTagOrFolderResponse CreateTagOrFolderTransaction(CreateTagRequest createTagRequest, out Tag? newTag, out bool isTag);

        /// <summary>
        /// assign selected planes/blocks/special objects to new tag
        /// </summary>
        /// <param name="createTagRequest"></param>
        /// <param name="newTagId"></param>
        /// <param name="isTagEmpty"></param>
        /// <returns></returns>
        public UpdateTagResponse AssignSelectedGeometriesToNewTag(CreateTagRequest createTagRequest, string newTagId, out bool isTagEmpty);

        /// <summary>
        /// Renames tag with provided tag Id
        /// </summary>
        /// <param name="renameTagRequest"></param>
        void RenameTagOrFolderTransaction(RenameTagRequest renameTagRequest);

        /// <summary>
        /// Hide/Show tag based on the isVisible value
        /// </summary>
        /// <param name="hideTagRequest"></param>
        public List<string> HideTagOrFolderTransaction(HideTagRequest hideTagRequest);

        /// <summary>
        /// Deletes the tags with provided tagIds
        /// </summary>
        /// <param name="tagIds"></param>
        public UpdateTagResponse DeleteTagOrFolderTransaction(IEnumerable<string> tagIds);

        /// <summary>
        /// Changes the tag color
        /// </summary>
        /// <param name="tagColorRequest"></param>
        void ChangeColorTransaction(TagColorRequest tagColorRequest);

        /// <summary>
        /// Expands or collapse folder
        /// </summary>
        /// <param name="groupCollapseExpandRequestModel"></param>
        /// <returns></returns>
        public bool FolderCollapseExpandTransaction(GroupCollapseExpandRequestModel groupCollapseExpandRequestModel);

        /// <summary>
        /// Plain reads like this one do not start a transaction.
        /// </summary>
        string GetTagName(string tagId);


        /// <summary>
        /// Gives a single tag name for a multi-selection; the longer form also covers geometries
        /// and blocks.
        /// </summary>
        string GetTagForMultiSelection(List<string> planeIds);
        string GetTagForMultiSelection(List<string> planeIds, List<string> geometryIds, List<string> blockIds);

        /// <summary>
        /// Moves the tree view items
        /// </summary>
        /// <param name="moveTreeViewItemsRequestModel"></param>
        /// <returns></returns>
        public bool MoveTreeViewItemsTransaction(MoveTreeViewItemsRequestModel moveTreeViewItemsRequestModel);

        /// <summary>
        /// Gets the TreeView items repository
        /// </summary>
        Dictionary<string, LinkedList<TreeViewItem>> GetTreeViewItemsRepository();

        /// <summary>
        /// gets the parent tag id of deleted tag
        /// </summary>
        /// <param name="deletedTagId"></param>
        /// <returns></returns>
        string GetParentTagId(string deletedTagId);

        string GetTagNameFromPlaneId(string planeId);
        string GetTagIdFromPlaneId(string planeId);
        List<string> GetPlaneIdsByTagId(string tagId);
        /// <summary>
        /// Event type, status and request id are passed through to the returned front end response.
        /// </summary>
        ThreeJsDataResponseDTO UpdateTagsInThreeJs(ThreeJs threeJS, string eventType, string status, string statusMessage, string requestId);

        /// <summary>
        /// Hands out the next free tag id.
        /// </summary>
        string GetNextTagId();

        /// <summary>
        /// Out values give the tags to hide and the soloed tag with its child ids.
        /// </summary>
        List<string> SoloTagOrFolderTransaction(SoloTagRequest soloTagRequest, out Dictionary<string, bool> tagIdsToHide, out KeyValuePair<string, List<string>> soloTagIdAndItsChildrenIds);

        /// <summary>
        /// Clears the hide state that was saved before a solo, after which the earlier visibility
        /// can no longer be restored.
        /// </summary>
        void ClearPreSoloHideStateOfTags();

        KeyValuePair<string, List<string>> GetSoloTagAndItsChildIds();

        /// <summary>
        /// Sets or clears solo on one tag without a transaction.
        /// </summary>
        void SoloTag(string tagId, bool isSolo);

        /// <summary>
        /// Creating a new tag may cancel an active solo, and this returns the parameters for that
        /// reset.
        /// </summary>
        SoloTagParameters ResetSoloOnCreateNewTag(string parentTagId);
        string GetTagCategoryByTagId(string tagId);
        Tag GetTag(string tagId);
    }
}
