/*
 * Supplies and applies the property panel for spat-head special geometries. GetPropertyModels
 * resolves the selection to geometry ids, expanding tags and their child tags when the first id is
 * a tag. It fills one cloned "Spathead" model from the first geometry: tag dropdown, horizontal
 * angle and position, shown in feet when the settings ask for unit conversion. Updates are queued
 * through VenueRequestQueueHandler. The callback applies the first property to all resolved
 * geometries in one transaction, sends a tag message when needed and raises a venue-changed event.
 * Errors in both the read and the queued update path are logged and not rethrown.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PredictionAPIHandler.Handlers;
using PredictionDTO.FEResponse;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Tags;
using PredictionSystems;
using PropertiesEngine;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using Utilities;
using VenueSynthesisService.Interfaces;

namespace PredictionAPI.PropertiesProvider
{
    public partial class SpatHeadPropertiesHandler : ISpatHeadPropertiesHandler
    {
        /// <summary>
        /// Template model loaded once in the constructor; GetPropertyModels fills a clone of it.
        /// </summary>
        private readonly PropertyModel _defaultModel;
        private readonly IPredictionEvents _predictionEvents;
        private readonly ISolrozoManager _solrozoManager;
        private readonly ITagsService _tagsService;
        private readonly IGeometryService _planeService;
        private readonly IAppSettingsHandler _appSettingsHandler;
        private readonly ISpecialGeometryService _specialGeometryService;

        #region Constructor
        public SpatHeadPropertiesHandler(IAssetPropertyMetadataProcessor assetPropertyMetadataProcessor, IGeometryService planesService, ITagsService tagsService, ISolrozoManager solrozoManager, IPredictionEvents predictionEvents, IAppSettingsHandler appSettingsHandler, ISpecialGeometryService specialGeometryService)
        {
            _defaultModel = assetPropertyMetadataProcessor.GetProperty("Spathead");
            _predictionEvents = predictionEvents;
            _solrozoManager = solrozoManager;
            _tagsService = tagsService;
            _planeService = planesService;
            _appSettingsHandler = appSettingsHandler;
            _specialGeometryService = specialGeometryService;
        }
        #endregion

        #region public methods
        /// <summary>
        /// Returns the "Spathead" key in every case, with at most one model in its list.
        /// </summary>
        public Dictionary<string, List<PropertyModel>> GetPropertyModels(List<string> args, bool isPartial = false)
        {
            var response = new Dictionary<string, List<PropertyModel>>();
            try
            {
                var models = new List<PropertyModel>();
                response.Add("Spathead", models);

                // Only the first id decides here: if it has the t_ prefix, every id is read as a
                // tag, unlike the plane handler's all-tags rule. An empty args list makes args[0]
                // throw. The catch below logs it and the key is returned with an empty list.
                if (args[0].StartsWith("t_"))
                {
                    var allTags = GetAllChildTags(args);
                    // The expanded tag list, not the original args, is turned into geometry ids.
                    args = _planeService.GetSpecialGeometryIdsByTagIds(allTags);
                }

                if (args.Any())
                {
                    // Values come from the first geometry only; the list stays empty when it is
                    // not found.
                    var id = args[0];
                    var specialGeometry = _specialGeometryService.GetSpecialGeometry(id);
                    if (specialGeometry != null)
                    {
                        var availableTags = _planeService.GetAvailableTags();
                        var propertyModel = (PropertyModel)_defaultModel.Clone();
                        GetTag(propertyModel, specialGeometry, availableTags);

                        GetAngle(propertyModel, specialGeometry);

                        var unitConversionRequired = _appSettingsHandler.UnitConversionRequired();
                        GetPositionProperties(specialGeometry, propertyModel, unitConversionRequired);

                        models.Add(propertyModel);
                    }
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod().Name}");
            }

            return response;
        }

        /// <summary>
        /// Returns each given tag plus all of its descendants, without duplicates. For args [t_a]
        /// whose descendants come back as t_b and t_c, the result is [t_b, t_c, t_a]. Child tags
        /// come first, then the given tags are appended. Distinct keeps the first occurrence of any
        /// repeat, such as a given tag that is also a child of another.
        /// </summary>
        private List<string> GetAllChildTags(List<string> args)
        {
            List<string> allTags = new List<string>();
            foreach (var tagId in args)
            {
                List<string> childTags = new List<string>();
                // A fresh list per tag is filled through the ref parameter.
                _planeService.GetChildTagIdsRecursively(tagId, ref childTags);
                allTags.AddRange(childTags);
            }
            allTags.AddRange(args);
            return allTags.Distinct().ToList();
        }

        /// <summary>
        /// Writes truncated X, Y and Z into the posX/posY/posZ rows. With conversion on, the
        /// values, their min and max limits and the unit label all move to feet, so the limits
        /// match the shown values. With it off, only the values are written and the template's unit
        /// and limits stay.
        /// </summary>
        private void GetPositionProperties(SpecialGeometry specialGeometry,
            PropertyModel model, bool unitConversionRequired)
        {
            var posXProperty = model.GetProperty("posX");
            var posYProperty = model.GetProperty("posY");
            var posZProperty = model.GetProperty("posZ");

            if(unitConversionRequired)
            {
                posXProperty.Value = specialGeometry.X.ConvertMetersToFeet().TruncateValue();
                posYProperty.Value = specialGeometry.Y.ConvertMetersToFeet().TruncateValue();
                posZProperty.Value = specialGeometry.Z.ConvertMetersToFeet().TruncateValue();
                posXProperty.Metadata.Unit = "ft";
                posYProperty.Metadata.Unit = "ft";
                posZProperty.Metadata.Unit = "ft";
                posXProperty.Min = posXProperty.Min.ConvertMetersToFeet().TruncateValue();
                posXProperty.Max = posXProperty.Max.ConvertMetersToFeet().TruncateValue();
                posYProperty.Min = posYProperty.Min.ConvertMetersToFeet().TruncateValue();
                posYProperty.Max = posYProperty.Max.ConvertMetersToFeet().TruncateValue();
                posZProperty.Min = posZProperty.Min.ConvertMetersToFeet().TruncateValue();
                posZProperty.Max = posZProperty.Max.ConvertMetersToFeet().TruncateValue();
            }
            else
            {
                posXProperty.Value = specialGeometry.X.TruncateValue();
                posYProperty.Value = specialGeometry.Y.TruncateValue();
                posZProperty.Value = specialGeometry.Z.TruncateValue();
            }
        }

        /// <summary>
        /// Writes the truncated horizontal angle into the HAngle row as a string.
        /// </summary>
        private void GetAngle(PropertyModel model, SpecialGeometry specialGeometry)
        {
            var plpProperty = model.GetProperty("HAngle");
            plpProperty.Value = Convert.ToString(specialGeometry.HAngle.TruncateValue());
        }

        public void UpdatePropertyModel(string assetId, Dictionary<string, string> properties, string requestId)
        {
        }

        /// <summary>
        /// Queue the request for updating Prediction Data Accordingly
        /// </summary>
        /// <param name="assetIds"></param>
        /// <param name="properties"></param>
        public void UpdatePropertyModels(List<string> assetIds, Dictionary<string, string> properties, string requestId)
        {
            var requestModel = new PropertyUpdateRequestModel();
            requestModel.AssetIds = assetIds;
            requestModel.Properties = properties;
            // The three trailing arguments are passed as empty strings.
            var requestQueueData = new RequestQueueDataForVenue(requestModel, requestId, string.Empty, "", "");

            Action<object> updateMethod = UpdatePropertyModels;
            VenueRequestQueueHandler.ProcessRequest(requestId, requestQueueData, updateMethod);
        }

        /// <summary>
        /// Queue callback for the public overload; expects the RequestQueueDataForVenue built
        /// there.
        /// </summary>
        private void UpdatePropertyModels(object data)
        {
            try
            {
                var planeData = (RequestQueueDataForVenue)data;
                var requestModel = (PropertyUpdateRequestModel)planeData._queueItem;
                var properties = requestModel.Properties;
                var spatIds = requestModel.AssetIds;
                // Only the first property is applied; further entries in the dictionary are not
                // used.
                var property = properties.FirstOrDefault().Key;
                var value = properties.FirstOrDefault().Value;
                // Same first-id tag rule as GetPropertyModels, including child tags.
                if (spatIds[0].StartsWith("t_"))
                {
                    spatIds = _planeService.GetSpecialGeometryIdsByTagIds(GetAllChildTags(spatIds));
                }
                // One call updates every resolved geometry with the single property and value.
                _specialGeometryService.UpdateSpatPropertyTransaction(spatIds, property, value);
                // For tag changes, the front end gets the expanded ids, the new tag id and the
                // current tags. The hide/solo-state event is then raised for the same geometries.
                if (properties.FirstOrDefault().Key.Contains("tagName"))
                {
                    var response = new UpdateTagResponse
                    {
                        ImpactedSpecialGeometryIds = spatIds,
                        TargetTagId = properties.FirstOrDefault().Value,
                        Tags = _planeService.GetTags()
                    };

                    UpdateTagResponseDto tagResult = new UpdateTagResponseDto(response,
                        "prediction.geometry.deletetag", "SUCCESS", string.Empty);

                    _solrozoManager.SendMessageAsync(tagResult);

                    _predictionEvents.FireTagsHideAndSoloStateChanged(this, new TagsObjectsHideStateEventArgs() { GeometryIds = spatIds });
                }
                // The user-action text is empty for keys GetUpdatedUserAction does not list, but
                // the event is still raised.
                var updatedUserAction = GetUpdatedUserAction(properties.FirstOrDefault());
                _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(updatedUserAction));
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod().Name}");
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Fills the tag row: one dropdown group listing every available tag as id and label. The
        /// current tag's name is the selected option and its id is the row value. A tag named
        /// "MasterTag" shows as a blank option.
        /// </summary>
        private void GetTag(PropertyModel model, SpecialGeometry specialGeometry, Dictionary<string, string> availableTags)
        {
            var tagAssetProperty = model.GetProperty("tagName");
            var tagPossibleValues = new List<DropdownValuesList>();
            var dropDownValueList = new DropdownValuesList();

            foreach (var tag in availableTags)
            {
                dropDownValueList.DropdownValues.Add(new DropdownValues { Id = tag.Key, Label = tag.Value });
            }
            var tagName = _tagsService.GetTagName(specialGeometry.TagId);

            if (tagName == "MasterTag")
            {
                tagName = string.Empty;
            }

            dropDownValueList.DropdownOption = tagName;

            tagPossibleValues.Add(dropDownValueList);

            tagAssetProperty.PossibleValues = tagPossibleValues.ToArray();
            tagAssetProperty.Value = specialGeometry.TagId;

            // .NET reports PlatformID.Unix on macOS as well as Linux. There the shortcut label is
            // set to the Cmd form; otherwise the template's label stays.
            bool isMac = Environment.OSVersion.Platform == PlatformID.Unix;
            if (isMac)
            {
                var actionableValues = tagAssetProperty.Metadata.ActionableValues;
                actionableValues.ActionShortCut = "Cmd + T";
            }
        }

        /// <summary>
        /// Builds the audit text from key and value, e.g. ("posX", "2.5") gives "Updated SPAT
        /// position X : 2.5"; keys not listed give an empty string.
        /// </summary>
        private string GetUpdatedUserAction(KeyValuePair<string, string> property)
        {
            var updatedUserAction = string.Empty;
            var value = property.Value;
            switch (property.Key)
            {
                case "tagName":
                    updatedUserAction = $"Updated SPAT Tag {value}";
                    break;
                case "posX":
                    updatedUserAction = $"Updated SPAT position X : {value}";
                    break;
                case "posY":
                    updatedUserAction = $"Updated SPAT position Y : {value}";
                    break;
                case "posZ":
                    updatedUserAction = $"Updated SPAT position Z : {value}";
                    break;
                case "HAngle":
                    updatedUserAction = $"Updated SPAT HAngle : {value}";
                    break;
            }
            return updatedUserAction;
        }
        #endregion
    }
}
