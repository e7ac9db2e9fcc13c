/*
 * Serves the shared "CommonGeometry" property panel for selected planes, special geometries, line
 * blocks and tags, and applies tag changes to them. Ids are sorted by prefix: "t_" for tags,
 * "splgm_" for special geometries, "p" for planes and "b_" for blocks. Tags are expanded through
 * the geometry service into the items they hold. Reads run under a lock and return one cloned
 * model that carries the selection's tag. Bulk updates are queued with VenueRequestQueueHandler
 * and later run on the private overload, which updates the services, notifies the front end and
 * raises venue events.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Infrastructure;
using Infrastructure.Interfaces;
using PredictionAPIHandler;
using PredictionAPIHandler.Handlers;
using PredictionDTO.FEResponse;
using PredictionDTO.FEResponse.Alignment;
using PredictionDTO.Geometries;
using PredictionDTO.LayoutConfiguration;
using PredictionDTO.Mechanics;
using PredictionDTO.Settings;
using PredictionDTO.Tags;
using PredictionSnapshots;
using PredictionSystems;
using PredictionSystems.SnapshotState;
using PredictionUtilities;
using PropertiesEngine;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Timers;
using Utilities;
using VenueSynthesisDataAccess;
using VenueSynthesisService.Interfaces;
using static PredictionUtilities.PredictionEnums.VenueSynthesisEnums;

namespace PredictionAPI
{
    public class CommonGeometryPropertiesHandler : PropertiesProvider.ICommonGeometryPropertiesHandler, IPropertyHandler
    {
        /// <summary>
        /// Serialises concurrent GetPropertyModels calls on this instance; the queued update path
        /// does not take it.
        /// </summary>
        object lockObject = new object();
        private readonly PropertyModel _defaultModel;
        private IGeometryService _planeService;
        private IPredictionEvents _predictionEvents;
        private ISolrozoManager _solrozoManager;
        private ITagsService _tagsService;
        private ILinesBlockService _linesBlockService;
        private ISpecialGeometryService _specialGeometryService;

        public CommonGeometryPropertiesHandler(IAssetPropertyMetadataProcessor assetPropertyMetadataProcessor, IGeometryService planeService, IPredictionEvents predictionEvents, ISolrozoManager solrozoManager, ITagsService tagsService
            , ILinesBlockService linesBlockService, ISpecialGeometryService specialGeometryService)
        {
            _planeService = planeService;
            // Template that every read clones, so the shared metadata model is never edited
            // directly.
            _defaultModel = assetPropertyMetadataProcessor.GetProperty("CommonGeometry");
            _predictionEvents = predictionEvents;
            _solrozoManager = solrozoManager;
            _tagsService = tagsService;
            _linesBlockService = linesBlockService;
            _specialGeometryService = specialGeometryService;
        }
        public virtual Dictionary<string, List<PropertyModel>> GetPropertyModels(List<string> args, bool isPartial = false)
        {
            Dictionary<string, List<PropertyModel>> clonedModelsCollection = new Dictionary<string, List<PropertyModel>>();
            try
            {
                var clonedModels = new List<PropertyModel>();
                clonedModelsCollection.Add("CommonGeometry", clonedModels);

                lock (lockObject)
                {
                    // Tag ids are only expanded when the whole selection is tags. In a mixed
                    // selection all args go in as plane ids and the special-geometry and block
                    // lists stay empty.
                    var tagCount = args.Count(x => x.StartsWith("t_"));
                    if (tagCount != 0)
                    {
                        List<string> geometriesIds = new List<string>();
                        List<string> blockIds = new List<string>();
                        var planeIds = tagCount == args.Count ? GetPlanesInTags(args, out geometriesIds, out blockIds) : args;
                        GetProperties(clonedModels, geometriesIds, planeIds, blockIds);
                    }
                    else
                    {
                        List<string> geometryIds = args.Where(x => x.StartsWith("splgm_")).ToList();
                        List<string> planeIds = args.Where(x => x.StartsWith("p")).ToList();
                        List<string> blockIds = args.Where(x => x.StartsWith("b_")).ToList();
                        GetProperties(clonedModels, geometryIds, planeIds, blockIds);
                    }
                }
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, $"Exception in {System.Reflection.MethodInfo.GetCurrentMethod()?.Name}");
            }

            return clonedModelsCollection;
        }

        /// <summary>
        /// Builds one model for the whole selection; the tag shown is whatever the tags service
        /// reports for the combined ids.
        /// </summary>
        private void GetProperties(List<PropertyModel> clonedModels, List<string> spatIds, List<string> planeIds, List<string> blockIds)
        {
            string tags = GetTagsForMultiSelection(planeIds, spatIds, blockIds);
            Dictionary<string, string> availableTags = _planeService.GetAvailableTags();
            PropertyModel clonedModel = (PropertyModel)_defaultModel.Clone();
            GetTag(clonedModel, tags, availableTags);
            clonedModels.Add(clonedModel);
        }

        private List<string> GetPlanesInTags(List<string> args, out List<string> geometriesIds, out List<string> blockIds)
        {
            // Each tag is expanded to all its descendant tags, and the selected tags are added
            // too. Duplicates are removed before the three lookups so an item under a nested tag
            // is not counted twice.
            List<string>? childTagIds = new List<string>();
            foreach (string tagId in args)
            {
                List<string>? tagIds = new List<string>();
                _planeService.GetChildTagIdsRecursively(tagId, ref tagIds);
                childTagIds.AddRange(tagIds);
            }
            childTagIds.AddRange(args);

            List<string> distinctTagIds = childTagIds.Distinct().ToList();
            geometriesIds = _planeService.GetSpecialGeometryIdsByTagIds(distinctTagIds);
            blockIds = _linesBlockService.GetBlockIdsByTagIds(distinctTagIds);
            return _planeService.GetPlanesInTags(distinctTagIds);
        }
        private string GetTagsForMultiSelection(List<string> planeIds, List<string> geometryIds, List<string> blockIds)
        {
            return _tagsService.GetTagForMultiSelection(planeIds, geometryIds, blockIds);
        }
        private void GetTag(PropertyModel model, string tagsForMultiple, Dictionary<string, string> availableTags)
        {
            Property? pro = model.GetProperty("tagName");
            List<DropdownValuesList> dropDownValuesList = new List<DropdownValuesList>();
            DropdownValuesList ddList = new DropdownValuesList();
            foreach (KeyValuePair<string, string> item in availableTags)
            {
                ddList.DropdownValues.Add(new DropdownValues { Id = item.Key, Label = item.Value });
            }
            // "Multiple" is passed through as the display text; any other value is treated as a
            // tag id and turned into its name.
            bool isMultipleTag = tagsForMultiple.Equals("Multiple");
            string assignedTagName = isMultipleTag ? tagsForMultiple : _tagsService.GetTagName(tagsForMultiple);
            // The master tag shows as no tag selected in the dropdown.
            if (assignedTagName == "MasterTag")
            {
                assignedTagName = string.Empty;
            }
            ddList.DropdownOption = assignedTagName;
            dropDownValuesList.Add(ddList);
            // The template is expected to define "tagName"; the value stays the id (or "Multiple")
            // while the dropdown option shows the name.
            pro!.PossibleValues = dropDownValuesList.ToArray();
            
            pro.Value = tagsForMultiple;

            // Only the shortcut label changes on Unix-like platforms; other platforms keep the
            // template's label.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                pro.Metadata.ActionableValues.ActionShortCut = "Cmd + T";
            }
        }

        public virtual void UpdatePropertyModel(string assetId, Dictionary<string, string> properties, string requestId)
        {
            // Only the first property is applied. With an empty dictionary the key is null and the
            // service call receives null.
            KeyValuePair<string, string> firstProperty = properties.FirstOrDefault();
            try
            {
                string propertyKey = firstProperty.Key;
                _planeService.UpdateBasicProperties(assetId, propertyKey, firstProperty.Value);
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, $"Exception in {System.Reflection.MethodInfo.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// The work is queued under requestId and done later by the private overload, so this
        /// returns before anything changes.
        /// </summary>
        public virtual void UpdatePropertyModels(List<string> assetIds, Dictionary<string, string> properties, string requestId)
        {
            PropertyUpdateRequestModel propertyUpdateRequest = new PropertyUpdateRequestModel();
            propertyUpdateRequest.AssetIds = assetIds;
            propertyUpdateRequest.Properties = properties;
            RequestQueueDataForVenue req = new RequestQueueDataForVenue(propertyUpdateRequest, requestId, string.Empty, "", "", false);
            Action<object> _testMethod = UpdatePropertyModels;
            VenueRequestQueueHandler.ProcessRequest(requestId, req, _testMethod, "");
        }

        private void UpdatePropertyModels(object data)
        {
            try
            {
                var reqInfo1 = (RequestQueueDataForVenue)data;
                PropertyUpdateRequestModel propertyUpdateRequest = (PropertyUpdateRequestModel)reqInfo1._queueItem;
                int tagCount = propertyUpdateRequest.AssetIds.Count(x => x.StartsWith("t_"));
                List<string>? spatIds = new List<string>();
                List<string>? planeIds = new List<string>();
                List<string>? blockIds = new List<string>();
                // Tag members are merged with any planes, special geometries and blocks selected
                // directly, and Union drops duplicates.
                if (tagCount > 0)
                {
                    planeIds = GetPlanesInTags(propertyUpdateRequest.AssetIds.Where(x => x.StartsWith("t_")).ToList(), out spatIds, out blockIds);
                    planeIds = planeIds.Union(propertyUpdateRequest.AssetIds.Where(x => x.StartsWith("p"))).ToList();
                    spatIds = spatIds.Union(propertyUpdateRequest.AssetIds.Where(x => x.StartsWith("splgm_"))).ToList();
                    blockIds = blockIds.Union(propertyUpdateRequest.AssetIds.Where(x => x.StartsWith("b_"))).ToList();
                }
                else
                {
                    planeIds = propertyUpdateRequest.AssetIds.Where(x => x.StartsWith("p")).ToList();
                    spatIds = propertyUpdateRequest.AssetIds.Where(x => x.StartsWith("splgm_")).ToList();
                    blockIds = propertyUpdateRequest.AssetIds.Where(x => x.StartsWith("b_")).ToList();
                }

                string propertyName = propertyUpdateRequest.Properties.FirstOrDefault().Key;
                string propertyValue = propertyUpdateRequest.Properties.FirstOrDefault().Value;

                // Only tagName is applied. For any other property the services are not called, but
                // the loader is still hidden and the venue-changed event fires with an empty
                // action message.
                if (propertyName.Equals("tagName"))
                {
                    _linesBlockService.UpdateBlockProperty(blockIds, propertyName, propertyValue);
                    _specialGeometryService.UpdateSpatPropertyTransaction(spatIds, propertyName, propertyValue);
                    _planeService.UpdateBulkPlanePropertyTransaction(planeIds, propertyName, propertyValue);
                }
                if (propertyName.Equals("tagName"))
                {
                    var resp = new UpdateTagResponse
                    {
                        ImpactedBlockIds = blockIds,
                        ImpactedSpecialGeometryIds = spatIds,
                        ImpactedPlaneIds = planeIds,
                        TargetTagId = propertyUpdateRequest.Properties.FirstOrDefault().Value,
                        Tags = _planeService.GetTags()
                    };
                    // The impacted ids, the target tag and the refreshed tag list go to the front
                    // end as one message.
                    var updateTagResponseModel = new UpdateTagResponseDto(resp, "prediction.geometry.deletetag");
                    _solrozoManager.SendMessageAsync(updateTagResponseModel);
                    List<string> geometryIds = new List<string>();
                    geometryIds.AddRange(planeIds);
                    geometryIds.AddRange(spatIds);
                    geometryIds.AddRange(blockIds);
                    // Raised with every impacted id so that hide and solo state can be recomputed
                    // for the items that moved tag.
                    _predictionEvents.FireTagsHideAndSoloStateChanged(this, new TagsObjectsHideStateEventArgs() { GeometryIds= geometryIds });
                }

                // The loader is hidden after the service updates, so the front end waits until
                // they finish.
                SendHideLoaderToFE();
                // The plane list is reused to count all updated items. For example, one plane and
                // one block gives a count of 2 and the plural "Geometries".
                planeIds.AddRange(spatIds);
                planeIds.AddRange(blockIds);
                string msgLastUserAction = GetUpdatedUserAction(propertyUpdateRequest.Properties.FirstOrDefault(),planeIds.Count>1);
                _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(msgLastUserAction));
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, $"Exception in {System.Reflection.MethodInfo.GetCurrentMethod()?.Name}");
            }
        }

        private void SendHideLoaderToFE()
        {
            HideLoaderStateDTO hideLoaderStateDTO = new HideLoaderStateDTO(true, "prediction.geometry.hideloader");
            _solrozoManager.SendMessageAsync(hideLoaderStateDTO);
        }

        /// <summary>
        /// For example, ("tagName", "t_3") with multipleUpdates false gives "Updated Geometry Tag";
        /// any other key gives an empty string.
        /// </summary>
        private string GetUpdatedUserAction(KeyValuePair<string, string> property, bool multipleUpdates = false)
        {
            string msgLastUserAction = string.Empty;
            var propertyKey = property.Key;
            if (propertyKey == "tagName")
            {
                msgLastUserAction = $"Updated {(!multipleUpdates ? "Geometry" : "Geometries")} Tag";
            }
            return msgLastUserAction;
        }
    }
}
