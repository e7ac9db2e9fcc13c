/*
 * Supplies and applies the property panel for lines blocks: the tag dropdown, the position and the
 * angles. If the first id of a selection starts with t_, the selection is treated as tags,
 * expanded to all descendant tags, and then resolved to block ids; both GetPropertyModels and the
 * queued update do this. The panel shows only the first resolved block, with positions in feet
 * when conversion is required. Edits go through the venue request queue to the private
 * UpdatePropertyModels. That method writes the first key/value pair to every resolved block,
 * broadcasts tag changes, and raises a venue-changed event labelled by GetUpdatedUserAction.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using PredictionAPIHandler.Handlers;
using PredictionDTO;
using PredictionDTO.FEResponse;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.RequestsDTO;
using PredictionDTO.Tags;
using PropertiesEngine;
using System.Reflection;
using Utilities;
using VenueSynthesisService;
using VenueSynthesisService.Interfaces;
using static PropertiesEngine.PropertyMetadata;

namespace PredictionAPI.PropertiesProvider
{
    public partial class LinesBlockPropertiesHandler : ILinesBlockPropertiesHandler
    {
        /// <summary>
        /// Name of the composite corner section. UpdateCornersTitle appends the selected unit, in
        /// lower case and in brackets, to this section's title.
        /// </summary>
        private const string CORNERSECTION = "cornerSection";

        public LinesBlockPropertiesHandler(IAssetPropertyMetadataProcessor assetPropertyMetadataProcessor, IAppSettingsHandler appSettingsHandler, ILinesBlockService linesBlockService, VenueSynthesisService.Interfaces.IGeometryService planeService, ITagsService tagsService, ISolrozoManager solrozoManager, IPredictionEvents predictionEvents)
        {
            this._linesBlockService = linesBlockService;
            this._appSettingsHandler = appSettingsHandler;
            this._planeService = planeService;
            this._tagsService = tagsService;
            this._solrozoManager = solrozoManager;
            this._predictionEvents = predictionEvents;
            // The lines-block metadata model is a template. Each GetPropertyModels call works on a
            // Clone of it.
            this._defaultModel = assetPropertyMetadataProcessor.GetProperty(Utilities.VenueEnums.AssetType.LinesBlock.ToString());
        }
        public Dictionary<string, List<PropertyModel>> GetPropertyModels(List<string> args, bool isPartial = false)
        {
            Dictionary<string, List<PropertyModel>> propertyModelCollection = new Dictionary<string, List<PropertyModel>>();
            List<PropertyModel> propertyModels = new List<PropertyModel>();

            // Only the first id decides whether the whole list is treated as tags, and the list is
            // then replaced by the block ids those tags hold.
            if (args[0].StartsWith("t_"))
            {
                var allTags = GetAllChildTags(args);
                args = _linesBlockService.GetBlockIdsByTagIds(allTags);
            }
            // Runs on the block ids after any tag expansion.
            var tagsForMultiple = GetTagsForMultiSelection(args);
            propertyModelCollection.Add(Utilities.VenueEnums.AssetType.LinesBlock.ToString(), propertyModels); // Static as this will always take one value

            bool unitConversionRequired = _appSettingsHandler.UnitConversionRequired();
            // Only the first block is shown. When none is found, the list under the LinesBlock key
            // stays empty.
            var block = _linesBlockService.GetBlock(args.FirstOrDefault());

            if (block != null)
            {
                PropertyModel model = (PropertyModel)_defaultModel.Clone();
                var availableTags = _planeService.GetAvailableTags();
                GetTag(model, tagsForMultiple, block, availableTags);
                GetPositions(model, block, unitConversionRequired);
                GetAngles(model, block);
                propertyModels.Add(model);
            }
            return propertyModelCollection;
        }

        private void UpdateCornersTitle(PropertyModel model)
        {
            CompositeProperty dCornerSection = model.GetCompositeProperty(CORNERSECTION);
            string selectedUnit = _appSettingsHandler.GetSelectedUnit();
            // For example, a title of Corners with the unit Feet becomes "Corners (feet)".
            dCornerSection.Title = dCornerSection.Title + $" ({selectedUnit.ToLower()})";
        }

        /// <summary>
        /// Collects each tag's descendants, then adds the given tags themselves and removes
        /// duplicates. For example, t_a with children t_b and t_c yields t_b, t_c, t_a, and
        /// overlapping branches appear only once.
        /// </summary>
        private List<string> GetAllChildTags(List<string> args)
        {
            List<string> allTagList = new List<string>();
            foreach (var tag in args)
            {
                List<string> childTagList = new List<string>();
                _planeService.GetChildTagIdsRecursively(tag, ref childTagList);
                allTagList.AddRange(childTagList);
            }
            allTagList.AddRange(args);
            return allTagList.Distinct().ToList();
        }

        private void GetPositions(PropertyModel model, Block block, bool unitConversionRequired)
        {
            var dPositionX = model.GetProperty("posX");
            var dPositionY = model.GetProperty("posY");
            var dPositionZ = model.GetProperty("posZ");

            // In feet mode, the values, the unit label and the metadata bounds are all converted,
            // so the bounds match the displayed values. Otherwise only truncation is applied.
            if (unitConversionRequired)
            {
                dPositionX.Value = block.X.ConvertMetersToFeet().TruncateValue();
                dPositionY.Value = block.Y.ConvertMetersToFeet().TruncateValue();
                dPositionZ.Value = block.Z.ConvertMetersToFeet().TruncateValue();
                dPositionX.Metadata.Unit = defaultLengthConversionUnit;
                dPositionY.Metadata.Unit = defaultLengthConversionUnit;
                dPositionZ.Metadata.Unit = defaultLengthConversionUnit;

                //Min-Max values need to be converted to feet if unit conversion is required
                dPositionX.Min = dPositionX.Min.ConvertMetersToFeet().TruncateValue();
                dPositionX.Max = dPositionX.Max.ConvertMetersToFeet().TruncateValue();
                dPositionY.Min = dPositionY.Min.ConvertMetersToFeet().TruncateValue();
                dPositionY.Max = dPositionY.Max.ConvertMetersToFeet().TruncateValue();
                dPositionZ.Min = dPositionZ.Min.ConvertMetersToFeet().TruncateValue();
                dPositionZ.Max = dPositionZ.Max.ConvertMetersToFeet().TruncateValue();
            }
            else
            {
                dPositionX.Value = block.X.TruncateValue();
                dPositionY.Value = block.Y.TruncateValue();
                dPositionZ.Value = block.Z.TruncateValue();
            }
        }

        private void GetAngles(PropertyModel model, Block block)
        {
            // Angles are copied as stored, whatever the unit setting.
            var dAngleX = model.GetProperty("HAngle");
            var dAngleY = model.GetProperty("VAngle");
            var dAngleZ = model.GetProperty("RAngle");

            dAngleX.Value = block.HAngle;
            dAngleY.Value = block.VAngle;
            dAngleZ.Value = block.RAngle;
        }

        private void GetTag(PropertyModel model, string tagsForMultiple, Block block, Dictionary<string, string> availableTags)
        {
            var dTagProperty = model.GetProperty(MetadataKeys.TagName);
            var options = new List<DropdownValuesList>();
            var dropDownOptions = new DropdownValuesList();
            // Every available tag becomes one option, keyed by its id and labelled with its name.
            foreach (var tag in availableTags)
            {
                dropDownOptions.DropdownValues.Add(new DropdownValues { Id = tag.Key, Label = tag.Value });
            }
            // When the multi-selection helper returns the literal Multiple, both the shown option
            // and the value are that word instead of a single block's tag.
            bool isMultipleSelection = tagsForMultiple.Equals("Multiple");

            var name = isMultipleSelection ? tagsForMultiple : _tagsService.GetTagName(block.TagId);
            // The MasterTag name is shown as blank, while the value still holds the block's tag
            // id.
            if (name == "MasterTag")
            {
                name = string.Empty;
            }
            dropDownOptions.DropdownOption = name;
            
            options.Add(dropDownOptions);
            dTagProperty.PossibleValues = options.ToArray();
            dTagProperty.Value = isMultipleSelection ? tagsForMultiple : block.TagId;
            // In .NET, macOS also reports the Unix platform, so the shortcut hint uses Cmd there.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                dTagProperty.Metadata.ActionableValues.ActionShortCut = "Cmd + T";
        }

        private String GetTagsForMultiSelection(List<string> lineIds)
        {
            // The helper is started with empty solved and muted lists.
            List<string> solvedTags = new List<string>();
            List<string> mutedTags = new List<string>();
            return _tagsService.GetTagForMultiSelection(solvedTags, mutedTags, lineIds);
        }


        public void UpdatePropertyModel(string assetId, Dictionary<string, string> properties, string requestId)
        {
            var property = properties.FirstOrDefault();
        }

        public void UpdatePropertyModels(List<string> assetIds, Dictionary<string, string> properties, string requestId)
        {
            // Wraps the request for VenueRequestQueueHandler, which invokes the private overload
            // below with it. The update itself happens there.
            var propertiesUpdateRequestModel = new PropertyUpdateRequestModel() { AssetIds = assetIds, Properties = properties };
            var requestItem = new RequestQueueDataForVenue(propertiesUpdateRequestModel, requestId, string.Empty);
            Action<Object> action = new Action<object>(UpdatePropertyModels);
            VenueRequestQueueHandler.ProcessRequest(requestId, requestItem, action);
        }

        private void UpdatePropertyModels(object data)
        {
            try
            {
                RequestQueueDataForVenue request = (RequestQueueDataForVenue)data;
                PropertyUpdateRequestModel requestModel = (PropertyUpdateRequestModel)request._queueItem;
                var prop = requestModel.Properties;
                string key = prop.FirstOrDefault().Key;
                string value = prop.FirstOrDefault().Value;
                var linesBlocksIds = requestModel.AssetIds;
                // Tag ids are expanded to their descendants and replaced by the blocks they hold,
                // just as in GetPropertyModels.
                if (linesBlocksIds[0].StartsWith("t_"))
                {
                    var tagsSelected = GetAllChildTags(linesBlocksIds);
                    linesBlocksIds = _linesBlockService.GetBlockIdsByTagIds(tagsSelected);
                }
                // The first key/value pair is applied to every resolved block in one call.
                _linesBlockService.UpdateBlockProperty(linesBlocksIds, key, value);
                // A tag change also sends the impacted blocks, the target tag and the current tag
                // list to the client. It then raises the hide and solo state event for those
                // blocks.
                if (prop.FirstOrDefault().Key.Contains(MetadataKeys.TagName))
                {
                    UpdateTagResponse response = new UpdateTagResponse()
                    {
                        ImpactedBlockIds = linesBlocksIds,
                        TargetTagId = prop.FirstOrDefault().Value,
                        Tags= _planeService.GetTags()
                    };
                    UpdateTagResponseDto updateTagResponse = new UpdateTagResponseDto(response, "prediction.geometry.deletetag", "SUCCESS", "");
                    _solrozoManager.SendMessageAsync(updateTagResponse);
                    _predictionEvents.FireTagsHideAndSoloStateChanged(this, new TagsObjectsHideStateEventArgs() { GeometryIds = linesBlocksIds });
                }

                // The event label uses the first pair. Exceptions anywhere above are logged and
                // swallowed, so the queue caller sees no error.
                string action = GetUpdatedUserAction(prop.FirstOrDefault());
                _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(action));
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod().Name}");
            }
        }

        /// <summary>
        /// Get the user action name for the property of Lines block
        /// </summary>
        /// <param name="property">The property.</param>
        /// <returns></returns>
        private string GetUpdatedUserAction(KeyValuePair<string, string> property)
        {
            string action = string.Empty;
            string key = property.Key;
            string value = property.Value;
            // Keys not listed here yield an empty action string. The value is echoed for positions
            // and angles but not for tag changes.
            switch (property.Key)
            {
                case "tagName":
                    action = "Updated Geometry Tag";
                    break;
                case "posX":
                    action = $"Updated Block position X : {value}";
                    break;
                case "posY":
                    action = $"Updated Block position Y : {value}";
                    break;
                case "posZ":
                    action = $"Updated Block position Z : {value}";
                    break;
                case "HAngle":
                    action = $"Updated Block HAngle : {value}";
                    break;
                case "VAngle":
                    action = $"Updated Block VAngle : {value}";
                    break;
                case "RAngle":
                    action = $"Updated Block RAngle : {value}";
                    break;
            }
            return action;
        }
    }
}
