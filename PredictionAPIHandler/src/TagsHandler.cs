/*
 * Turns tag and folder requests from the front end (create, rename, hide or show, delete,
 * recolour, move in the tree, collapse or expand, and solo) into work on the tag service. Each
 * public method parses a JSON body, wraps the result with a fresh GUID in a
 * RequestQueueDataForVenue, and passes it to VenueRequestQueueHandler together with its private
 * object overload, which does the work. That overload casts the queued item back, runs the
 * matching tag service transaction, and sends result messages through the Solrozo manager. It then
 * fires a hide/solo state event where visibility may change, and a venue-changed event with a
 * readable action label.
 */
using System;
using System.Reflection;
using Infrastructure;
using System.Linq;
using Utilities;
using Infrastructure.Interfaces;
using VenueSynthesisService.Interfaces;
using PredictionDTO.FEResponse;
using Newtonsoft.Json;
using PredictionDTO.Tags;
using PredictionDTO.Groups;
using System.Collections.Generic;
using System.Threading.Tasks;
using PredictionDTO.RequestsDTO;
using PredictionDTO.Venue;

namespace PredictionAPIHandler.Handlers
{
    /// <summary>
    /// Holds no mutable state of its own; every call works through the four injected services, so
    /// instances share whatever state those services keep.
    /// </summary>
    public class TagsHandler : ITagsHandler
    {
        /// <summary>
        /// Runs every tag transaction and answers lookups such as tag names, categories, parents
        /// and the tree view repository.
        /// </summary>
        private readonly ITagsService _tagService;
        /// <summary>
        /// Used only by the move path, to reread the tag list after a move and to collect
        /// descendant ids for the cycle check.
        /// </summary>
        private readonly IGeometryService _geometryService;
        /// <summary>
        /// Every outgoing message carries a topic string and a status; the front end tells the
        /// replies apart by the topic.
        /// </summary>
        private readonly ISolrozoManager _solrozoManager;
        /// <summary>
        /// Carries the hide/solo state change and the venue-changed notification that each
        /// completed action raises.
        /// </summary>
        private readonly IPredictionEvents _predictionEvents;

        public TagsHandler(ITagsService tagService, IGeometryService geometryService, ISolrozoManager solrozoManager, IPredictionEvents predictionEvents)
        {
            _tagService = tagService;
            _geometryService = geometryService;
            _solrozoManager = solrozoManager;
            _predictionEvents = predictionEvents;
        }

        /// <summary>
        /// async void, so the caller gets control back at once and cannot await the work; a parse
        /// or queueing failure is logged inside the task and never reaches the caller.
        /// </summary>
        public async void CreateTagOrFolderRequest(string body)
        {
            await Task.Run(() =>
            {
                try
                {
                    // The body must deserialize to CreateTagRequest, because the private overload
                    // later casts the queued item to exactly that type.
                    CreateTagRequest tagRequest = JsonConvert.DeserializeObject<CreateTagRequest>(body);
                    // A new GUID per request is the queue id that ProcessRequest receives together
                    // with the data.
                    string queueId = Guid.NewGuid().ToString();
                    RequestQueueDataForVenue venueRequestData = new RequestQueueDataForVenue(tagRequest, queueId);

                    // Assigning the method group to Action<object> selects the private overload
                    // that takes object, not this public string overload.
                    Action<object> action = CreateTagOrFolderRequest;
                    VenueRequestQueueHandler.ProcessRequest(queueId, venueRequestData, action);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        /// <summary>
        /// Queued step for creation: it creates the tag, resets solo, may attach the selected
        /// geometries, then reports to the front end and fires events. Any exception is logged and
        /// the loader is still dismissed.
        /// </summary>
        private void CreateTagOrFolderRequest(object data)
        {
            try
            {
                RequestQueueDataForVenue requestQueueData = (RequestQueueDataForVenue)data;
                CreateTagRequest tagRequest = (CreateTagRequest)requestQueueData._queueItem;
                CreateTagOrFolderResponse tagResponse;

                Tag newTag;
                bool allTagsAttached;
                // The two out values drive the rest: newTag supplies the id for geometry
                // attachment and the name for the action label, and allTagsAttached decides
                // whether attachment is tried at all.
                tagResponse = _tagService.CreateTagOrFolderTransaction(tagRequest, out newTag, out allTagsAttached);

                // need to hide impacted geometries
                List<string> geometryIds = new List<string>();
                //Reset solo state when creating new tag
                SoloTagParameters soloTagParameters = _tagService.ResetSoloOnCreateNewTag(tagRequest.ParentId);


                // Starts true, so when attachment is skipped (not all tags attached, or the parent
                // is a folder) the creation reply is still sent.
                bool successAttachingGeometries = true;
                bool isParentTagFolder = false;
                // With no parent id the parent is not looked up, and isParentTagFolder stays
                // false.
                if (!string.IsNullOrEmpty(tagRequest.ParentId))
                {
                    string parentTagCategory = _tagService.GetTagCategoryByTagId(tagRequest.ParentId);
                    isParentTagFolder = parentTagCategory == TagCategory.FOLDER.ToString();
                }

                // Geometries are attached only when the service reported every tag attached and
                // the new item does not sit directly under a folder.
                if (allTagsAttached && !isParentTagFolder)
                {
                    UpdateTagResponse updateResp = _tagService.AssignSelectedGeometriesToNewTag(tagRequest, newTag.Id, out successAttachingGeometries);

                    // When attachment fails, a deletetag message with the update response goes out
                    // instead of the creation reply, and the impacted plane, special geometry and
                    // block ids are collected for the hide-state event.
                    if (!successAttachingGeometries)
                    {
                        UpdateTagResponseDto updateTagResponseDto = new UpdateTagResponseDto(updateResp, "prediction.geometry.deletetag", AceStatus.SUCCESS.ToString());
                        _solrozoManager.SendMessageAsync(updateTagResponseDto);

                        // Each impacted-id list may be null in this response, so each one is added
                        // only when present; geometryIds stays empty on the success path.
                        if (updateResp.ImpactedPlaneIds != null)
                        {
                            geometryIds.AddRange(updateResp.ImpactedPlaneIds);
                        }
                        if (updateResp.ImpactedSpecialGeometryIds != null)
                        {
                            geometryIds.AddRange(updateResp.ImpactedSpecialGeometryIds);
                        }
                        if (updateResp.ImpactedBlockIds != null)
                        {
                            geometryIds.AddRange(updateResp.ImpactedBlockIds);
                        }
                    }

                }

                // The createtagorfoldernew reply is sent only when attachment succeeded or was not
                // tried; after a failed attachment the front end gets only the deletetag message.
                if (successAttachingGeometries)
                {
                    TagResponseDto tagsResponse = new TagResponseDto(tagResponse, "prediction.geometry.createtagorfoldernew", AceStatus.SUCCESS.ToString());
                    _solrozoManager.SendMessageAsync(tagsResponse);
                }

                // Here the loader is dismissed before the hide/solo event, with the solo
                // parameters from the reset above and any impacted geometry ids.
                HideLoader();
                _predictionEvents.FireTagsHideAndSoloStateChanged(this, new TagsObjectsHideStateEventArgs() { GeometryIds = geometryIds, SoloTagParameters = soloTagParameters });
                // Example label: a request with category "FOLDER" and a new tag named "Level 1"
                // gives "Create Folder: Level 1".
                _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(GetActionNameForCreateTag(tagRequest, newTag.Name)));

            }
            catch (Exception ex)
            {
                HideLoader();
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// The category comes from the request, while the name comes from the created tag that the
        /// service returned.
        /// </summary>
        private string GetActionNameForCreateTag(CreateTagRequest tagRequest, string tagName)
        {
            string tagCategory = GetTagOrFolderCategory(tagRequest.TagCategory);

            string actionName = $"Create {tagCategory}{tagName}";
            return actionName;
        }

        /// <summary>
        /// Only an exact match with the FOLDER enum name gives "Folder: "; every other value,
        /// including null or an unknown category, gives "Tag: ".
        /// </summary>
        private string GetTagOrFolderCategory(string tagCategory)
        {
            string category = tagCategory == TagCategory.FOLDER.ToString() ? "Folder: " : "Tag: ";
            return category;
        }

        /// <summary>
        /// Same enqueue pattern as creation; the body must be a RenameTagRequest.
        /// </summary>
        public async void RenameTagOrFolderRequest(string body)
        {
            await Task.Run(() =>
            {
                try
                {
                    RenameTagRequest tagRequest = JsonConvert.DeserializeObject<RenameTagRequest>(body);
                    string queueId = Guid.NewGuid().ToString();
                    RequestQueueDataForVenue venueRequestData = new RequestQueueDataForVenue(tagRequest, queueId);

                    Action<object> action = RenameTagOrFolderRequest;
                    VenueRequestQueueHandler.ProcessRequest(queueId, venueRequestData, action);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        /// <summary>
        /// Queued step for renaming: after the transaction, the front end gets the renamed ids so
        /// it can reload their properties. This path sends no loader message and fires no hide/solo
        /// event.
        /// </summary>
        private void RenameTagOrFolderRequest(object data)
        {
            try
            {
                RequestQueueDataForVenue requestQueueData = (RequestQueueDataForVenue)data;
                RenameTagRequest renameTagRequest = (RenameTagRequest)requestQueueData._queueItem;

                _tagService.RenameTagOrFolderTransaction(renameTagRequest);

                // The ids come from the request's TagData, not from the service, so the list holds
                // exactly the items the caller asked to rename.
                PropertyReloadResponseDTO propertyReloadResponseDTO = new PropertyReloadResponseDTO(renameTagRequest.TagData.Select(x => x.Id).ToList(), "prediction.geometry.renametagorfolder", AceStatus.SUCCESS.ToString());
                _solrozoManager.SendMessageAsync(propertyReloadResponseDTO);

                _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(GetActionNameForRenameTag(renameTagRequest)));
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// The label always uses the new name from the request. With one item it names the
        /// category, for example "Rename Tag: Lobby".
        /// </summary>
        private string GetActionNameForRenameTag(RenameTagRequest renameTagRequest)
        {
            string actionName;

            // With zero items this goes to the else branch: GroupBy yields no groups, so the label
            // is "Rename Tags/Folders: name".
            if (renameTagRequest.TagData.Count == 1)
            {
                string tagCategory = GetTagOrFolderCategory(renameTagRequest.TagData[0].TagCategory);
                actionName = $"Rename {tagCategory}{renameTagRequest.Name}";
            }
            else
            {
                // All items in one group give "Tags" only when that category is TAG, and "Folders"
                // for any other shared category. Mixed categories give "Tags/Folders".
                var groupByTagCategory = renameTagRequest.TagData.GroupBy(x => x.TagCategory);
                if (groupByTagCategory.Count() == 1)
                {
                    string tagCategory = groupByTagCategory.First().Key;
                    if (tagCategory == TagCategory.TAG.ToString())
                    {
                        actionName = $"Rename Tags: {renameTagRequest.Name}";
                    }
                    else
                    {
                        actionName = $"Rename Folders: {renameTagRequest.Name}";
                    }
                }
                else
                {
                    actionName = $"Rename Tags/Folders: {renameTagRequest.Name}";
                }
            }

            return actionName;
        }

        /// <summary>
        /// Same enqueue pattern; the body must be a HideTagRequest, and its IsHidden flag chooses
        /// between hiding and showing.
        /// </summary>
        public async void HideTagOrFolderRequest(string body)
        {
            await Task.Run(() =>
            {
                try
                {
                    HideTagRequest tagRequest = JsonConvert.DeserializeObject<HideTagRequest>(body);
                    string queueId = Guid.NewGuid().ToString();
                    RequestQueueDataForVenue venueRequestData = new RequestQueueDataForVenue(tagRequest, queueId);

                    Action<object> action = HideTagOrFolderRequest;
                    VenueRequestQueueHandler.ProcessRequest(queueId, venueRequestData, action);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        /// <summary>
        /// Queued step for hide and show. The hide-state event fires before the loader is
        /// dismissed; this order is the reverse of create. A failure here is logged and the
        /// loader is dismissed.
        /// </summary>
        private void HideTagOrFolderRequest(object data)
        {
            try
            {
                RequestQueueDataForVenue requestQueueData = (RequestQueueDataForVenue)data;
                HideTagRequest tagRequest = (HideTagRequest)requestQueueData._queueItem;

                // The service returns the ids of the geometries whose visibility changed; the
                // event passes them on together with the original request.
                List<string> geometryIds = _tagService.HideTagOrFolderTransaction(tagRequest);

                _predictionEvents.FireTagsHideAndSoloStateChanged(this, new TagsObjectsHideStateEventArgs() { GeometryIds = geometryIds, HideTagRequest = tagRequest });

                HideLoader();

                _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(GetActionNameForHideTag(tagRequest)));
            }
            catch (Exception ex)
            {
                HideLoader();
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Sends a hideloader message with the value true and SUCCESS status. Create, hide, solo
        /// and move call this; rename, delete, colour and collapse/expand do not.
        /// </summary>
        private void HideLoader()
        {
            HideLoaderStateDTO hideLoaderStateDTO = new HideLoaderStateDTO(true, "prediction.geometry.hideloader", AceStatus.SUCCESS.ToString());
            _solrozoManager.SendMessageAsync(hideLoaderStateDTO);
        }

        /// <summary>
        /// The word comes from IsHidden: true gives "Hide ", false gives "Show ". For one item the
        /// current name is read from the service, for example "Hide Tag: Walls".
        /// </summary>
        private string GetActionNameForHideTag(HideTagRequest hideTagRequest)
        {
            string actionName;
            string hideStatus = hideTagRequest.IsHidden ? "Hide " : "Show ";
            if (hideTagRequest.TagData.Count == 1)
            {
                BaseTag tagData = hideTagRequest.TagData[0];
                // The name is looked up after the hide transaction has run, because the request
                // carries only the id and category.
                string tagName = _tagService.GetTagName(tagData.Id);
                string tagCategory = GetTagOrFolderCategory(tagData.TagCategory);
                actionName = $"{hideStatus}{tagCategory}{tagName}";
            }
            else
            {
                var groupByTagCategory = hideTagRequest.TagData.GroupBy(x => x.TagCategory);
                if (groupByTagCategory.Count() == 1)
                {
                    string tagCategory = groupByTagCategory.First().Key;
                    if (tagCategory == TagCategory.TAG.ToString())
                    {
                        actionName = $"{hideStatus}Tags";
                    }
                    else
                    {
                        actionName = $"{hideStatus}Folders";
                    }
                }
                else
                {
                    actionName = $"{hideStatus}Tags/Folders";
                }
            }

            return actionName;
        }

        /// <summary>
        /// Same enqueue pattern, but the body is a bare list of BaseTag, and for a single tag its
        /// name is read now, before the queued delete runs.
        /// </summary>
        public async void DeleteTagOrFolderRequest(string body)
        {
            await Task.Run(() =>
            {
                try
                {
                    // The queued item is this List<BaseTag> itself, so both the delete step and
                    // its label builder cast it back to that exact type.
                    List<BaseTag> tags = JsonConvert.DeserializeObject<List<BaseTag>>(body);
                    string queueId = Guid.NewGuid().ToString();
                    string actionName = string.Empty;// will be only used for a single tag
                    if (tags.Count == 1)
                    {
                        // The name is stored in the queue data as the action name, so the label
                        // can show the tag as it was named when the request arrived.
                        actionName = _tagService.GetTagName(tags[0].Id);
                    }
                    var venueRequestData = new RequestQueueDataForVenue(tags, queueId, actionName);

                    Action<object> action = DeleteTagOrFolderRequest;
                    VenueRequestQueueHandler.ProcessRequest(queueId, venueRequestData, action);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        /// <summary>
        /// Queued step for deletion: it finds the parents of the deleted items, deletes them, sends
        /// the update response, then fires the hide/solo event with the impacted geometries and
        /// parent ids.
        /// </summary>
        private void DeleteTagOrFolderRequest(object data)
        {
            try
            {
                RequestQueueDataForVenue requestQueueData = (RequestQueueDataForVenue)data;
                List<BaseTag> tags = (List<BaseTag>)requestQueueData._queueItem;
                // Select is lazy, so the parent lookup and the delete transaction each enumerate
                // the list afresh.
                IEnumerable<string> tagIds = tags.Select(x => x.Id);

                // Parents are resolved before the delete transaction runs. The result goes into
                // the event as TagIds, so their state can be worked out again.
                HashSet<string> parentTagIds = GetParentTagIdsOfDeletedTags(tagIds);

                UpdateTagResponse deleteTagResponse = _tagService.DeleteTagOrFolderTransaction(tagIds);

                UpdateTagResponseDto updateTagResponseDto = new UpdateTagResponseDto(deleteTagResponse, "prediction.geometry.deletetag", AceStatus.SUCCESS.ToString());
                _solrozoManager.SendMessageAsync(updateTagResponseDto);

                List<string> geometryIds = new List<string>();
                geometryIds.AddRange(deleteTagResponse.ImpactedPlaneIds);
                geometryIds.AddRange(deleteTagResponse.ImpactedSpecialGeometryIds);
                geometryIds.AddRange(deleteTagResponse.ImpactedBlockIds);

                // Unlike creation, the event carries parent TagIds rather than solo parameters.
                _predictionEvents.FireTagsHideAndSoloStateChanged(this, new TagsObjectsHideStateEventArgs() { GeometryIds = geometryIds, TagIds = parentTagIds });

                _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(GetActionNameForDeleteTag(requestQueueData)));
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Uses a HashSet, so two deleted siblings yield their shared parent once. For example,
        /// deleting "t_3" and "t_4" under "t_2" gives {"t_2"}.
        /// </summary>
        private HashSet<string> GetParentTagIdsOfDeletedTags(IEnumerable<string> deletedTagIds)
        {
            HashSet<string> parentTagIds = new HashSet<string>();

            foreach (var deletedTagId in deletedTagIds)
            {
                string parentId = _tagService.GetParentTagId(deletedTagId);

                // A parent id equal to "t_0" is left out of the result.
                if (parentId != "t_0")
                {
                    parentTagIds.Add(parentId);
                }
            }

            return parentTagIds;
        }

        /// <summary>
        /// One tag gives "Delete " plus its category and the name captured at enqueue time, for
        /// example "Delete Folder: Level 1". Several tags give a fixed "Delete Multiple" label by
        /// category.
        /// </summary>
        private string GetActionNameForDeleteTag(RequestQueueDataForVenue requestQueueData)
        {
            string actionName;
            List<BaseTag> tags = (List<BaseTag>)requestQueueData._queueItem;
            if (tags.Count == 1)
            {
                BaseTag tag = tags[0];
                string tagCategory = GetTagOrFolderCategory(tag.TagCategory);
                actionName = $"Delete {tagCategory}{requestQueueData._actionName}";
            }
            else
            {
                var groupByTagCategory = tags.GroupBy(x => x.TagCategory);
                if (groupByTagCategory.Count() == 1)
                {
                    string tagCategory = groupByTagCategory.First().Key;
                    if (tagCategory == TagCategory.TAG.ToString())
                    {
                        actionName = $"Delete Multiple Tags";
                    }
                    else
                    {
                        actionName = $"Delete Multiple Folders";
                    }
                }
                else
                {
                    actionName = $"Delete Multiple Tags/Folders";
                }
            }

            return actionName;
        }

        /// <summary>
        /// Same enqueue pattern; the body must be a TagColorRequest holding one tag id and its
        /// colour.
        /// </summary>
        public async void ChangeColorRequest(string body)
        {
            await Task.Run(() =>
            {
                try
                {
                    TagColorRequest tagRequest = JsonConvert.DeserializeObject<TagColorRequest>(body);
                    string queueId = Guid.NewGuid().ToString();
                    RequestQueueDataForVenue venueRequestData = new RequestQueueDataForVenue(tagRequest, queueId);

                    Action<object> action = ChangeColorRequest;
                    VenueRequestQueueHandler.ProcessRequest(queueId, venueRequestData, action);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        /// <summary>
        /// Queued step for recolouring: it runs the transaction and fires only the venue-changed
        /// event. No reply message or loader message is sent from here.
        /// </summary>
        private void ChangeColorRequest(object data)
        {
            try
            {
                RequestQueueDataForVenue requestQueueData = (RequestQueueDataForVenue)data;
                TagColorRequest tagColorRequest = (TagColorRequest)requestQueueData._queueItem;

                _tagService.ChangeColorTransaction(tagColorRequest);

                _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(GetActionNameChangeColor(tagColorRequest)));
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Example label: a tag named "Doors" with colour "#FF0000" gives "Doors Color: #FF0000";
        /// the colour is printed as the request holds it.
        /// </summary>
        private string GetActionNameChangeColor(TagColorRequest tagColorRequest)
        {
            string tagName = _tagService.GetTagName(tagColorRequest.Id);
            return $"{tagName} Color: {tagColorRequest.Color}";
        }

        /// <summary>
        /// Unlike most entry points, the caller supplies the action label, and it is stored in the
        /// queue data for use after a successful move.
        /// </summary>
        public async void MoveTreeViewItemsRequest(string body, string actionName)
        {
            await Task.Run(() =>
            {
                try
                {
                    MoveTreeViewItemsRequestModel moveTreeViewItemsRequest = JsonConvert.DeserializeObject<MoveTreeViewItemsRequestModel>(body);
                    string queueId = Guid.NewGuid().ToString();
                    RequestQueueDataForVenue venueRequestData = new RequestQueueDataForVenue(moveTreeViewItemsRequest, queueId, actionName);

                    Action<object> action = MoveTreeViewItems;
                    VenueRequestQueueHandler.ProcessRequest(queueId, venueRequestData, action);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        /// <summary>
        /// Queued step for a tree move. On success it refreshes the tags, updates hide/solo state
        /// and records the caller's action name. A move that is refused or fails, or any exception,
        /// makes it send the whole tree back with FAILURE status.
        /// </summary>
        private void MoveTreeViewItems(object data)
        {
            try
            {
                RequestQueueDataForVenue requestQueueData = (RequestQueueDataForVenue)data;
                MoveTreeViewItemsRequestModel moveTreeViewItemsRequestModel = (MoveTreeViewItemsRequestModel)requestQueueData._queueItem;

                bool isMoveAllowed = IsMoveAllowed(moveTreeViewItemsRequestModel);
                // The && short-circuits, so a move that would create a cycle never reaches the
                // service transaction.
                if (isMoveAllowed && _tagService.MoveTreeViewItemsTransaction(moveTreeViewItemsRequestModel))
                {
                    // The refresh reply carries the full tag list from the geometry service, not
                    // just the moved items.
                    CreateTagOrFolderResponse createTagOrFolderResponse = new CreateTagOrFolderResponse() { Tags = _geometryService.GetTags() };
                    TagResponseDto tagsResponse = new TagResponseDto(createTagOrFolderResponse, "prediction.geometry.refreshtags", AceStatus.SUCCESS.ToString());
                    _solrozoManager.SendMessageAsync(tagsResponse);

                    UpdateHideState(moveTreeViewItemsRequestModel);

                    _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(requestQueueData._actionName));
                }
                else
                {
                    SendAllTreeViewItemsToFE();
                }
            }
            catch (Exception ex)
            {
                // This runs before logging, so the front end gets the tree again even when the
                // failure was an exception.
                SendAllTreeViewItemsToFE();
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
            finally
            {
                // In finally, so the loader is dismissed on success, on refusal and after an
                // exception, even one thrown by the resend in the catch block.
                HideLoader();
            }
        }

        /// <summary>
        /// Refuses the move when any item would become its own parent or a child of one of its own
        /// descendants. For example, moving A under C, where A has child B and B has child C: C is
        /// in A's descendant list, so the result is false.
        /// </summary>
        private bool IsMoveAllowed(MoveTreeViewItemsRequestModel moveTreeViewItemsRequestModel)
        {
            bool isMoveAllowed = true;
            // An empty ItemsToMove list never enters the loop, so the move is allowed.
            foreach (string itemToMoveId in moveTreeViewItemsRequestModel.ItemsToMove)
            {
                //circular reference treeItem as it's new Parent.
                if (itemToMoveId == moveTreeViewItemsRequestModel.NewParentGroup.TagId)
                {
                    isMoveAllowed = false;
                    break;
                }

                //circular reference treeItem's child tree item as it's new parent.
                List<string> childTagIds = new List<string>();
                // A fresh list is filled for each moved item, so descendants of one item are never
                // checked against another.
                _geometryService.GetChildTagIdsRecursively(itemToMoveId, ref childTagIds);
                if (childTagIds.Contains(moveTreeViewItemsRequestModel.NewParentGroup.TagId))
                {
                    isMoveAllowed = false;
                    break;
                }
            }

            return isMoveAllowed;
        }

        /// <summary>
        /// Sends the service's complete tree view repository, not only the items that were moved.
        /// </summary>
        private void SendAllTreeViewItemsToFE()
        {
            Dictionary<string, LinkedList<TreeViewItem>> treeViewItemsRepository = _tagService.GetTreeViewItemsRepository();
            MoveTreeViewItemsResponseDTO moveTreeViewItemsResponseDTO = new MoveTreeViewItemsResponseDTO(treeViewItemsRepository, "prediction.geometry.failedmovetreeviewitems", AceStatus.FAILURE.ToString());
            _solrozoManager.SendMessageAsync(moveTreeViewItemsResponseDTO);
        }

        /// <summary>
        /// Runs only after a successful move; it clears solo on the old parent when the items
        /// changed parents, then asks for both parents' state to be worked out again.
        /// </summary>
        private void UpdateHideState(MoveTreeViewItemsRequestModel moveTreeViewItemsRequestModel)
        {
            string oldParentId = moveTreeViewItemsRequestModel.OldParentGroup.TagId;
            string newParentId = moveTreeViewItemsRequestModel.NewParentGroup.TagId;

            // A move within the same parent keeps that parent's solo flag.
            if (oldParentId != newParentId)
            {
                Tag oldParent = _tagService.GetTag(oldParentId);
                if (oldParent.IsSolo)
                {
                    _tagService.SoloTag(oldParentId, false);
                }
            }


            // The set removes duplicates, so a move within one parent "t_5" yields a single id,
            // and a move from "t_0" to "t_7" yields only ["t_7"] after the filter below.
            HashSet<string> parentsToRecalculateState = new HashSet<string>() { oldParentId, newParentId };
            List<string> parentTagIds = new List<string>();
            foreach (string parentId in parentsToRecalculateState)
            {
                if (parentId != "t_0")
                {
                    parentTagIds.Add(parentId);
                }
            }

            _predictionEvents.FireTagsHideAndSoloStateChanged(this, new TagsObjectsHideStateEventArgs() { TagIds = parentTagIds });
        }

        /// <summary>
        /// The caller's action name is stored but not used: the queued step builds its own label.
        /// </summary>
        public async void FolderCollapseExpandRequest(string body, string actionName)
        {
            await Task.Run(() =>
            {
                try
                {
                    GroupCollapseExpandRequestModel groupCollapseExpandRequestModel = JsonConvert.DeserializeObject<GroupCollapseExpandRequestModel>(body);
                    string queueId = Guid.NewGuid().ToString();
                    RequestQueueDataForVenue venueRequestData = new RequestQueueDataForVenue(groupCollapseExpandRequestModel, queueId, actionName);

                    Action<object> action = FolderCollapseExpand;
                    VenueRequestQueueHandler.ProcessRequest(queueId, venueRequestData, action);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        /// <summary>
        /// Queued step for collapsing or expanding groups; the venue event fires only when the
        /// transaction reports success, and nothing is sent to the front end.
        /// </summary>
        private void FolderCollapseExpand(object data)
        {
            try
            {
                RequestQueueDataForVenue requestQueueData = (RequestQueueDataForVenue)data;
                GroupCollapseExpandRequestModel groupCollapseExpandRequestModel = (GroupCollapseExpandRequestModel)requestQueueData._queueItem;

                bool isSuccess = _tagService.FolderCollapseExpandTransaction(groupCollapseExpandRequestModel);
                if (isSuccess)
                {
                    string tagname = string.Empty;
                    // One group id gives that group's name; zero or several ids give the fixed
                    // text "Multiple Groups".
                    if (groupCollapseExpandRequestModel.GroupIds.Count() == 1)
                    {
                        tagname = _tagService.GetTagName(groupCollapseExpandRequestModel.GroupIds.First());
                    }
                    else
                    {
                        tagname = "Multiple Groups";
                    }

                    // Value true means collapse and false means expand, for example "Collapse
                    // Level 1".
                    string actionName = groupCollapseExpandRequestModel.Value ? "Collapse" : "Expand";
                    _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs($"{actionName} {tagname}"));
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Same enqueue pattern; the body must be a SoloTagRequest naming one tag and the solo
        /// flag.
        /// </summary>
        public async void SoloTagOrFolderRequest(string body)
        {
            await Task.Run(() =>
            {
                try
                {
                    SoloTagRequest soloTagRequest = JsonConvert.DeserializeObject<SoloTagRequest>(body);
                    string queueId = Guid.NewGuid().ToString();
                    RequestQueueDataForVenue venueRequestData = new RequestQueueDataForVenue(soloTagRequest, queueId);

                    Action<object> action = SoloTagOrFolderRequest;
                    VenueRequestQueueHandler.ProcessRequest(queueId, venueRequestData, action);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        /// <summary>
        /// Queued step for solo: it runs the transaction, fires the hide/solo event with the
        /// changed geometries and solo details, then dismisses the loader; a failure also dismisses
        /// the loader.
        /// </summary>
        private void SoloTagOrFolderRequest(object data)
        {
            try
            {
                RequestQueueDataForVenue requestQueueData = (RequestQueueDataForVenue)data;
                SoloTagRequest soloTagRequest = (SoloTagRequest)requestQueueData._queueItem;

                Dictionary<string, bool> tagIdsToChangeState = default;
                KeyValuePair<string, List<string>> soloTagIdAndItsChildrenIds = default;

                // The transaction returns the geometry ids that changed, and through the out
                // parameters the tags whose hidden state changes and the solo tag paired with its
                // child ids.
                List<string> geometryIds = _tagService.SoloTagOrFolderTransaction(soloTagRequest, out tagIdsToChangeState, out soloTagIdAndItsChildrenIds);
                SoloTagParameters soloTagParameters = new SoloTagParameters() { TagIdsToHide = tagIdsToChangeState, SoloTagIdAndItsChildrenIds = soloTagIdAndItsChildrenIds, IsSolo = soloTagRequest.IsSolo };

                _predictionEvents.FireTagsHideAndSoloStateChanged(this, new TagsObjectsHideStateEventArgs() { GeometryIds = geometryIds, SoloTagParameters = soloTagParameters });

                HideLoader();

                _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(GetActionNameForSoloTag(soloTagRequest)));
            }
            catch (Exception ex)
            {
                HideLoader();
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Example label: turning solo on for a folder named "Level 1" gives "Isolate Level 1: On";
        /// the category is computed but left out of the label.
        /// </summary>
        private string GetActionNameForSoloTag(SoloTagRequest soloTagRequest)
        {
            string actionName = "Isolate ";
            string status = soloTagRequest.IsSolo ? "On" : "Off";

            BaseTag tagData = soloTagRequest.TagData;
            string tagName = _tagService.GetTagName(tagData.Id);
            string tagCategory = GetTagOrFolderCategory(tagData.TagCategory);

            actionName = $"{actionName}{tagName}: {status}";
            return actionName;
        }
    }
}
