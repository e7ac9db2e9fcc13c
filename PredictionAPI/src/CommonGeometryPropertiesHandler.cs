/*
 * Builds the "CommonGeometry" property model for a selection of geometry ids and applies tag
 * changes to them. Ids are sorted by prefix: "t_" for tags, "splgm_" for special geometries, "p"
 * for planes and "b_" for blocks. Tags are expanded through the geometry service into their child
 * tags and the items they hold. Reads clone one template model and fill its tagName dropdown from
 * the available tags and the tag shared by the selection. Writes go through
 * VenueRequestQueueHandler, whose callback updates blocks, special geometries and planes, notifies
 * the front end through the messaging manager and raises prediction events.
 */
using System.Diagnostics.Contracts;
using System.Reflection;
using Infrastructure;
using Infrastructure.Interfaces;
using PredictionAPIHandler.Handlers;
using PropertiesEngine;
using PredictionDTO.Tags;
using PredictionAPI.PropertiesProvider;
using VenueSynthesisService.Interfaces;
using PredictionDTO.FEResponse;
using Utilities;

namespace PredictionAPI
{
    public class CommonGeometryPropertiesHandler : ICommonGeometryPropertiesHandler
    {
        /// <summary>
        /// Template loaded once at construction; each read works on a clone, so the template itself
        /// is left unchanged.
        /// </summary>
        private PropertyModel _defaultModel;
        private IGeometryService _planeService;
        private readonly IPredictionEvents _predictionEvents;
        private readonly ISolrozoManager _solrozoManager;
        private readonly ITagsService _tagsService;
        private readonly ILinesBlockService _linesBlockService;
        private readonly ISpecialGeometryService _specialGeometryService;
        public CommonGeometryPropertiesHandler(
            IAssetPropertyMetadataProcessor assetPropertyMetadataProcessor,
            IGeometryService planeService,
            IPredictionEvents predictionEvents,
            ISolrozoManager solrozoManager,
            ITagsService tagsService,
            ILinesBlockService linesBlockService,
            ISpecialGeometryService specialGeometryService)
        {
            _planeService = planeService;
            _defaultModel = assetPropertyMetadataProcessor.GetProperty("CommonGeometry");
            _predictionEvents = predictionEvents;
            _solrozoManager = solrozoManager;
            _tagsService = tagsService;
            _linesBlockService = linesBlockService;
            _specialGeometryService = specialGeometryService;
        }

        /// <summary>
        /// Serializes the selection resolution and model building in GetPropertyModels for this
        /// instance; the write path does not take it.
        /// </summary>
        private readonly object lockObject = new object();
        /// <summary>
        /// Always returns a dictionary with the single key "CommonGeometry"; isPartial is not read
        /// here.
        /// </summary>
        public virtual Dictionary<string, List<PropertyModel>> GetPropertyModels(List<string> args, bool isPartial = false)
        {
            Dictionary<string, List<PropertyModel>> propertyModels = new Dictionary<string, List<PropertyModel>>();
            try
            {
                List<PropertyModel> clonedModels = new List<PropertyModel>();
                propertyModels.Add("CommonGeometry", clonedModels);
                lock (lockObject)
                {

                    // A tag is recognised by the "t_" prefix, and this count decides between tag
                    // expansion and plain prefix filtering.
                    int count = args.Count(x => x.StartsWith("t_"));

                    if (count != 0)
                    {
                        List<string> geometriesIds = new List<string>();
                        List<string> blockIds = new List<string>();
                        // Tags are expanded only when every id is a tag. With a mix such as
                        // ["t_1", "p_2"] the count is 1 of 2, so the raw ids are passed as plane
                        // ids and the geometry and block lists stay empty.
                        var allIds = count == args.Count ? GetPlanesInTags(args, out geometriesIds, out blockIds) : args;
                        GetProperties(clonedModels, geometriesIds, allIds, blockIds);
                    }
                    else
                    {
                        // With no tags, each prefix filter picks its own kind. An id that matches
                        // none of them is dropped, and any id starting with "p" counts as a plane.
                        var geometriesIds = args.Where(x => x.StartsWith("splgm_")).ToList();
                        var planeIds = args.Where(x => x.StartsWith("p")).ToList();
                        var blockIds = args.Where(x => x.StartsWith("b_")).ToList();

                        GetProperties(clonedModels, geometriesIds, planeIds, blockIds);
                    }

                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a caller may get the "CommonGeometry" key
                // with an empty list instead of an exception.
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod().Name}");
            }
            return propertyModels;
        }

        private void GetProperties(List<PropertyModel> clonedModels, List<string> spatIds, List<string> planeIds, List<string> blockIds)
        {
            // The tags service reduces the combined selection to one tag value, which GetTag later
            // compares with "Multiple".
            string tags = GetTagsForMultiSelection(planeIds, spatIds, blockIds);
            Dictionary<string, string> availableTags = _planeService.GetAvailableTags();
            // Cloned so that filling tagName does not leak into the shared template.
            PropertyModel clonedModel = (PropertyModel)_defaultModel.Clone();
            GetTag(clonedModel, tags, availableTags);
            clonedModels.Add(clonedModel);
        }

        /// <summary>
        /// Expands the given tags and returns the plane ids they hold, handing back special
        /// geometry and block ids through the out parameters.
        /// </summary>
        private List<string> GetPlanesInTags(List<string> args, out List<string> geometriesIds, out List<string> blockIds)
        {
            var tagIds = new List<string>();
            foreach (var tagId in args)
            {
                List<string> list = new List<string>();
                // Collects every descendant tag of this tag into a fresh list, which is then
                // merged into tagIds.
                _planeService.GetChildTagIdsRecursively(tagId, ref list);
                tagIds.AddRange(list);
            }
            // The selected tags themselves are added after their descendants, and Distinct drops
            // repeats from overlapping subtrees.
            tagIds.AddRange(args);
            var list1 = tagIds.Distinct().ToList();
            geometriesIds = _planeService.GetSpecialGeometryIdsByTagIds(list1);
            blockIds = _linesBlockService.GetBlockIdsByTagIds(list1);
            return _planeService.GetPlanesInTags(list1);
        }

        private string GetTagsForMultiSelection(List<string> planeIds, List<string> geometryIds, List<string> blockIds)
        {
            return _tagsService.GetTagForMultiSelection(planeIds, geometryIds, blockIds);
        }

        /// <summary>
        /// Fills the tagName property. Every available tag becomes an option in a single dropdown
        /// list, and the tag shared by the selection picks the shown option and becomes the value.
        /// </summary>
        private void GetTag(PropertyModel model, string tagsForMultiple, Dictionary<string, string> availableTags)
        {
            Property tagNameProperty = model.GetProperty("tagName");
            List<DropdownValuesList> dropdownValues = new List<DropdownValuesList>();
            DropdownValuesList dropdownValuesList = new DropdownValuesList();
            foreach (KeyValuePair<string, string> tag in availableTags)
            {
                dropdownValuesList.DropdownValues.Add(new DropdownValues { Id = tag.Key, Label = tag.Value });
            }

            var isOnlyMultipleSeletionOption = tagsForMultiple.Equals("Multiple");
            // "Multiple" is shown as is; any other value is treated as a tag id and resolved to
            // its display name.
            string selectedTagName = isOnlyMultipleSeletionOption ? tagsForMultiple : _tagsService.GetTagName(tagsForMultiple);
            // The "MasterTag" name is shown as no selection, while the property value keeps the
            // raw tag value.
            if (selectedTagName == "MasterTag")
            {
                selectedTagName = string.Empty;
            }

            dropdownValuesList.DropdownOption = selectedTagName;
            dropdownValues.Add(dropdownValuesList);

            tagNameProperty.PossibleValues = dropdownValues.ToArray();
            tagNameProperty.Value = tagsForMultiple;

            // .NET reports PlatformID.Unix on both macOS and Linux, and there the shortcut label
            // is replaced with "Cmd + T".
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                tagNameProperty.Metadata.ActionableValues.ActionShortCut = "Cmd + T";
            }
        }

        /// <summary>
        /// Applies only the first property pair of the dictionary to one asset through the geometry
        /// service; other pairs are ignored and errors are logged.
        /// </summary>
        public virtual void UpdatePropertyModel(string assetId, Dictionary<string, string> properties, string requestId)
        {
            var keyValuePair = properties.FirstOrDefault();
            try
            {
                var key = keyValuePair.Key;
                _planeService.UpdateBasicProperties(assetId, key, keyValuePair.Value);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod().Name}");
            }
        }
        /// <summary>
        /// Packs the ids and properties into a queue item keyed by requestId; the update itself
        /// runs when VenueRequestQueueHandler invokes the callback.
        /// </summary>
        public virtual void UpdatePropertyModels(List<string> assetIds, Dictionary<string, string> properties, string requestId)
        {
            PropertyUpdateRequestModel requestModel = new PropertyUpdateRequestModel();
            requestModel.AssetIds = assetIds;
            requestModel.Properties = properties;
            RequestQueueDataForVenue requestQueueData = new RequestQueueDataForVenue(requestModel, requestId);
            // Because the delegate type is Action<object>, this method group binds to the private
            // UpdatePropertyModels(object) overload, not to this method.
            Action<object> action = UpdatePropertyModels;
            VenueRequestQueueHandler.ProcessRequest(requestId, requestQueueData, action);
        }

        /// <summary>
        /// Queue callback. It resolves the selection into plane, special geometry and block ids,
        /// applies a tagName change to all three, then tells the front end and listeners.
        /// </summary>
        private void UpdatePropertyModels(object data)
        {
            try
            {
                // The data must be the RequestQueueDataForVenue built by the public overload; any
                // other type throws here and ends in the log.
                RequestQueueDataForVenue queueData = (RequestQueueDataForVenue)data;
                PropertyUpdateRequestModel queueItem = (PropertyUpdateRequestModel)queueData._queueItem;

                // Unlike the read path, any single "t_" id triggers tag expansion; the tags are
                // expanded and the directly selected ids are added to what they hold.
                int spatCount = queueItem.AssetIds.Count(x => x.StartsWith("t_"));
                List<string> geometriesIds = new List<string>();
                List<string> planeIds = new List<string>();
                List<string> blockIds = new List<string>();
                if (spatCount > 0)
                {
                    planeIds = GetPlanesInTags(queueItem.AssetIds.Where(x => x.StartsWith("t_")).ToList(), out geometriesIds, out blockIds);
                    // Union merges the directly selected ids with those found in the tags and
                    // drops duplicates.
                    planeIds = planeIds.Union(queueItem.AssetIds.Where(x => x.StartsWith("p"))).ToList();
                    geometriesIds = geometriesIds.Union(queueItem.AssetIds.Where(x => x.StartsWith("splgm_"))).ToList();
                    blockIds = blockIds.Union(queueItem.AssetIds.Where(x => x.StartsWith("b_"))).ToList();
                }
                else
                {
                    planeIds = queueItem.AssetIds.Where(x => x.StartsWith("p")).ToList();
                    geometriesIds = queueItem.AssetIds.Where(x => x.StartsWith("splgm_")).ToList();
                    blockIds = queueItem.AssetIds.Where(x => x.StartsWith("b_")).ToList();
                }
                Dictionary<string, string> properties = queueItem.Properties;
                // Only the first property pair is used. With an empty dictionary the name is null
                // and the Equals call below throws; that is caught and logged, so no hide-loader
                // message goes out.
                string propertyName = properties.FirstOrDefault().Key;
                string propertyValue = properties.FirstOrDefault().Value;

                // Only tagName is applied; for any other name the method goes straight to the
                // hide-loader message and the venue-changed event.
                if (propertyName.Equals("tagName"))
                {
                    _linesBlockService.UpdateBlockProperty(blockIds, propertyName, propertyValue);
                    _specialGeometryService.UpdateSpatPropertyTransaction(geometriesIds, propertyName, propertyValue);
                    _planeService.UpdateBulkPlanePropertyTransaction(planeIds, propertyName, propertyValue);
                }
                if (propertyName.Equals("tagName"))
                {
                    // Built after the updates so that Tags reflects the new assignment;
                    // TargetTagId is the new property value.
                    var updateTagResponse = new UpdateTagResponse
                    {
                        ImpactedBlockIds = blockIds,
                        ImpactedSpecialGeometryIds = geometriesIds,
                        ImpactedPlaneIds = planeIds,
                        TargetTagId = properties.FirstOrDefault().Value,
                        Tags = _planeService.GetTags()
                    };

                    var updateTagResponseDto = new UpdateTagResponseDto(updateTagResponse, "prediction.geometry.deletetag", "SUCCESS", "");
                    _solrozoManager.SendMessageAsync(updateTagResponseDto);

                    List<string> geomList = new List<string>();
                    geomList.AddRange(planeIds);
                    geomList.AddRange(geometriesIds);
                    geomList.AddRange(blockIds);

                    // Listeners get one flat list of every affected plane, special geometry and
                    // block id.
                    _predictionEvents.FireTagsHideAndSoloStateChanged(this, new TagsObjectsHideStateEventArgs()
                    {
                        GeometryIds = geomList
                    });
                }
                // Sent for every property name, so the front end leaves its loading state.
                SendHideLoaderToFE();
                // planeIds is reused as the total of affected items: one plane plus one block
                // gives 2, which picks the plural label.
                planeIds.AddRange(geometriesIds);
                planeIds.AddRange(blockIds);
                var userActionEventName = GetUpdatedUserAction(properties.FirstOrDefault(), planeIds.Count > 1);
                _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(userActionEventName));
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod().Name}");
            }
        }

        private void SendHideLoaderToFE()
        {
            HideLoaderStateDTO hideLoaderStateChanged = new HideLoaderStateDTO(true, "prediction.geometry.hideloader", "SUCCESS", "");
            _solrozoManager.SendMessageAsync(hideLoaderStateChanged);
        }

        /// <summary>
        /// Maps a property change to a user action label. tagName gives "Updated Geometry Tag", or
        /// "Updated Geometries Tag" for more than one item; any other key gives an empty string.
        /// </summary>
        private string GetUpdatedUserAction(KeyValuePair<string, string> property, bool multipleUpdates = false)
        {

            string userAction = string.Empty;
            var key = property.Key;
            switch (key)
            {
                case "tagName":
                    userAction = $"Updated {(!multipleUpdates ? "Geometry" : "Geometries")} Tag";
                    break;
            }
            return userAction;
        }
    }
}
