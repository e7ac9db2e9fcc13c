/*
 * Builds and applies the property panel for line blocks. A selection may hold block ids or tag ids
 * marked by a "t_" prefix; tag ids are widened to all their child tags and then mapped to the
 * blocks those tags hold. GetPropertyModels fills a clone of the "LinesBlock" template from the
 * first resolved block, with a tag dropdown, a position shown in feet when required, and rotation
 * angles, while the tag label reflects the whole selection. Edits are queued through
 * VenueRequestQueueHandler, and the callback applies the first property to every resolved block in
 * one service call, reports tag moves through the Solrozo manager and fires a venue-changed event.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using PredictionAPIHandler.Handlers;
using PredictionDTO.FEResponse;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Tags;
using PropertiesEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using VenueSynthesisService.Interfaces;

namespace PredictionAPI.PropertiesProvider
{
    public partial class LinesBlockPropertiesHandler : ILinesBlockPropertiesHandler
    {
        /// <summary>
        /// Key of the composite corner-section property whose title UpdateCornersTitle extends with
        /// the unit.
        /// </summary>
        private const string CORNERSECTION = "cornerSection";
        private readonly PropertyModel _defaultModel;
        private readonly ILinesBlockService _linesBlockService;
        private readonly IAppSettingsHandler _appSettingsHandler;
        private readonly IGeometryService _planeService;
        private readonly ITagsService _tagsService;
        private readonly ISolrozoManager _solrozoManager;
        private readonly IPredictionEvents _predictionEvents;

        public LinesBlockPropertiesHandler(PropertiesEngine.IAssetPropertyMetadataProcessor assetPropertyMetadataProcessor, IAppSettingsHandler appSettingsHandler, ILinesBlockService linesBlockService, IGeometryService planeService, ITagsService tagsService, ISolrozoManager solrozoManager, IPredictionEvents predictionEvents)
        {
            _linesBlockService = linesBlockService;
            _appSettingsHandler = appSettingsHandler;
            _planeService = planeService;
            _tagsService = tagsService;
            _solrozoManager = solrozoManager;
            _predictionEvents = predictionEvents;

            // Template cloned by every GetPropertyModels call.
            _defaultModel = assetPropertyMetadataProcessor.GetProperty("LinesBlock");
        }

        /// <summary>
        /// Gets the property models.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <param name="isPartial">isPartial.</param>
        /// <returns>List of Property Objects</returns>
        public Dictionary<string, List<PropertyModel>> GetPropertyModels(List<string> args, bool isPartial = false)
        {
            Dictionary<string, List<PropertyModel>> iDictionary = new Dictionary<string, List<PropertyModel>>();
            List<PropertyModel> propertiesList = new List<PropertyModel>();

            // Only the first id's prefix is checked, so if it is a tag the whole list is treated
            // as tags; an empty list makes args[0] throw.
            if (args[0].StartsWith("t_"))
            {
                var argsExcludingEntityTypePrefix = GetAllChildTags(args);
                // args is replaced by block ids here, so everything below works on blocks only.
                args = _linesBlockService.GetBlockIdsByTagIds(argsExcludingEntityTypePrefix);
            }

            // The tag label is computed over every id in the selection, while the other values
            // below come from the first block alone.
            var tagsForMultiSelection = GetTagsForMultiSelection(args);
            iDictionary.Add("LinesBlock", propertiesList);


            bool unitConversationRequired = _appSettingsHandler.UnitConversionRequired();
            // When no block matches the first id, the "LinesBlock" entry stays as an empty list.
            var block = _linesBlockService.GetBlock(args.FirstOrDefault());
            if (block != null)
            {
                var model = (PropertiesEngine.PropertyModel)_defaultModel.Clone();
                var availableTags = _planeService.GetAvailableTags();
                GetTag(model, tagsForMultiSelection, block, availableTags);
                GetPositions(model, block, unitConversationRequired);
                GetAngles(model, block);

                propertiesList.Add(model);
            }


            return iDictionary;
        }

        private void UpdateCornersTitle(PropertyModel model)
        {
            var cornersProperty = model.GetCompositeProperty(CORNERSECTION);
            var selectedUnit = _appSettingsHandler.GetSelectedUnit();
            // Appends the selected unit in lower case, so a unit of "FT" adds " (ft)" to the
            // existing title.
            cornersProperty.Title += $" ({selectedUnit.ToLower()})";
        }

        /// <summary>
        /// gets the list of all child tags of the provided tag list
        /// </summary>
        private List<string> GetAllChildTags(List<string> args)
        {
            List<string> targetTagForPlanes = new List<string>();
            foreach (var tagId in args)
            {
                List<string> childTagIds = new List<string>();
                // Each tag's descendants are collected into a fresh list through the ref argument.
                _planeService.GetChildTagIdsRecursively(tagId, ref childTagIds);
                targetTagForPlanes.AddRange(childTagIds);
            }
            // The given tags are appended after their descendants, and Distinct drops repeats, as
            // when a parent and one of its child tags are both selected.
            targetTagForPlanes.AddRange(args);
            return targetTagForPlanes.Distinct().ToList<string>();
        }

        /// <summary>
        /// Gets the positions.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="block">The block.</param>
        /// <param name="unitConversionRequired">Whether values are shown in feet.</param>
        private void GetPositions(PropertyModel model, Block block, bool unitConversionRequired)
        {
            var posX = model.GetProperty("posX");
            var posY = model.GetProperty("posY");
            var posZ = model.GetProperty("posZ");

            // Block coordinates are held in metres; in feet mode both the values and the
            // template's limits are converted and truncated, while in metric mode the template
            // limits are kept as they are.
            if (unitConversionRequired)
            {
                posX.Value = block.X.ConvertMetersToFeet().TruncateValue();
                posY.Value = block.Y.ConvertMetersToFeet().TruncateValue();
                posZ.Value = block.Z.ConvertMetersToFeet().TruncateValue();

                posX.Metadata.Unit = "ft";
                posY.Metadata.Unit = "ft";
                posZ.Metadata.Unit = "ft";

                posX.Min = posX.Min.ConvertMetersToFeet().TruncateValue();
                posX.Max = posX.Max.ConvertMetersToFeet().TruncateValue();

                posY.Min = posY.Min.ConvertMetersToFeet().TruncateValue();
                posY.Max = posY.Max.ConvertMetersToFeet().TruncateValue();

                posZ.Min = posZ.Min.ConvertMetersToFeet().TruncateValue();
                posZ.Max = posZ.Max.ConvertMetersToFeet().TruncateValue();
            }
            else
            {
                posX.Value = block.X.TruncateValue();
                posY.Value = block.Y.TruncateValue();
                posZ.Value = block.Z.TruncateValue();
            }
        }

        /// <summary>
        /// Gets the angles.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="block">The block.</param>
        private void GetAngles(PropertyModel model, Block block)
        {
            var hAngle = model.GetProperty("HAngle");
            var vAngle = model.GetProperty("VAngle");
            var rAngle = model.GetProperty("RAngle");

            // Angles are copied unchanged, with no unit conversion or truncation.
            hAngle.Value = block.HAngle;
            vAngle.Value = block.VAngle;
            rAngle.Value = block.RAngle;
        }

        /// <summary>
        /// Gets the tag.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="block">The block.</param>
        private void GetTag(PropertyModel model, string tagsForMultiple, Block block, Dictionary<string, string> availableTags)
        {
            var tag = model.GetProperty("tagName");

            List<DropdownValuesList> valuesList = new List<DropdownValuesList>();
            var list = new DropdownValuesList();

            // The dropdown offers every available tag, using the dictionary key as the id and the
            // value as the label.
            foreach (var item in availableTags)
            {
                list.DropdownValues.Add(new DropdownValues() { Id = item.Key, Label = item.Value });
            }

            bool isMultiSelect = tagsForMultiple.Equals("Multiple");
            string tagsName = isMultiSelect ? tagsForMultiple : _tagsService.GetTagName(block.TagId);
            // A block under "MasterTag" shows an empty tag name.
            tagsName = tagsName == "MasterTag" ? string.Empty : tagsName;
            list.DropdownOption = tagsName;

            valuesList.Add(list);
            tag.PossibleValues = valuesList.ToArray();
            // Value holds the tag id, or the "Multiple" marker for a mixed selection, while
            // DropdownOption above holds the name shown.
            tag.Value = isMultiSelect ? tagsForMultiple : block.TagId;
            // When the runtime reports a Unix platform, the shortcut label becomes "Cmd + T";
            // elsewhere the template's label stays.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                tag.Metadata.ActionableValues.ActionShortCut = "Cmd + T";
            }
        }

        private string GetTagsForMultiSelection(List<string> lineIds)
        {
            // Only the line ids are passed; the first two lists are left empty.
            return _tagsService.GetTagForMultiSelection(new List<string>(), new List<string>(), lineIds);
        }

        public void UpdatePropertyModel(string assetId, Dictionary<string, string> properties, string requestId)
        {
            KeyValuePair<string, string> firstProperty = properties.FirstOrDefault();
        }

        /// <summary>
        /// As in the balcony handler, this only queues the request, and the private overload does
        /// the work when the queue handler calls it.
        /// </summary>
        public void UpdatePropertyModels(List<string> assetIds, Dictionary<string, string> properties, string requestId)
        {
            PropertyUpdateRequestModel requestModel = new PropertyUpdateRequestModel();
            requestModel.AssetIds = assetIds;
            requestModel.Properties = properties;
            RequestQueueDataForVenue requestInfo = new RequestQueueDataForVenue(requestModel, requestId, string.Empty, "", "", false, false, null);
            Action<object> action = UpdatePropertyModels;
            VenueRequestQueueHandler.ProcessRequest(requestId, requestInfo, action);
        }

        private void UpdatePropertyModels(object data)
        {
            try
            {
                RequestQueueDataForVenue requestInfo = (RequestQueueDataForVenue)data;
                PropertyUpdateRequestModel requestModel = (PropertyUpdateRequestModel)requestInfo._queueItem;
                var firstProperty = requestModel.Properties.FirstOrDefault();
                var key = firstProperty.Key;
                var value = firstProperty.Value;
                List<string> assetIds = requestModel.AssetIds;
                // The same tag expansion as in GetPropertyModels is applied, so a change made on a
                // tag reaches every block under it and its child tags.
                if (assetIds[0].StartsWith("t_"))
                {
                    var argsExcludingEntityTypePrefix = GetAllChildTags(assetIds);
                    assetIds = _linesBlockService.GetBlockIdsByTagIds(argsExcludingEntityTypePrefix);
                }
                // One call writes the first key and value to every resolved block; any further
                // properties in the dictionary are not used.
                _linesBlockService.UpdateBlockProperty(assetIds, key, value);

                if (requestModel.Properties.FirstOrDefault().Key.Contains("tagName"))
                {
                    // After a tag move, the response lists the affected blocks, the target tag id
                    // and the current tag set, and is sent under the deletetag topic, followed by
                    // a hide/solo state event for the same blocks.
                    UpdateTagResponse tagResponse = new UpdateTagResponse()
                    {
                        ImpactedBlockIds = assetIds,
                        TargetTagId = requestModel.Properties.FirstOrDefault().Value,
                        Tags = _planeService.GetTags()
                    };
                    var response = new UpdateTagResponseDto(tagResponse, "prediction.geometry.deletetag",
                           "SUCCESS", "");
                    _solrozoManager.SendMessageAsync(response);
                    _predictionEvents.FireTagsHideAndSoloStateChanged(this, new TagsObjectsHideStateEventArgs { GeometryIds = assetIds });
                }

                // The event is fired only when the update above did not throw.
                string userAction = GetUpdatedUserAction(requestModel.Properties.FirstOrDefault());

                _predictionEvents.FireVenueChangedEvent(this, new PredictionAPIHandler.Handlers.UserActionEventArgs(userAction));
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so a failed update sends no message and
                // fires no event.
                PredictionLogger.Error(ex, $"Exception in {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        private string GetUpdatedUserAction(KeyValuePair<string, string> property)
        {
            string userAction = string.Empty;

            var key = property.Key;
            var value = property.Value;
            // Unknown keys leave the message empty; for example posX with value "2.5" gives
            // "Updated Block position X : 2.5".
            switch (property.Key)
            {
                case "tagName":
                    userAction = "Updated Geometry Tag";
                    break;
                case "posX":
                    userAction = "Updated Block position X : " + value;
                    break;
                case "posY":
                    userAction = "Updated Block position Y : " + value;
                    break;
                case "posZ":
                    userAction = "Updated Block position Z : " + value;
                    break;
                case "HAngle":
                    userAction = "Updated Block HAngle : " + value;
                    break;
                case "VAngle":
                    userAction = "Updated Block VAngle : " + value;
                    break;
                case "RAngle":
                    userAction = "Updated Block RAngle : " + value;
                    break;
            }

            return userAction;
        }
    }
}
