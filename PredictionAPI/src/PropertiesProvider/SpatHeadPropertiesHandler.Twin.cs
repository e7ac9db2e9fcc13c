/*
 * Fills and applies the property panel for Spathead special geometries. Tag ids are widened to
 * their child tags and swapped for geometry ids, and the first geometry fills a clone of the
 * template read at construction with its tag dropdown, HAngle and position. Updates are queued
 * through VenueRequestQueueHandler, and the callback applies the first property to every target
 * and fires a venue-changed event. Both paths log and swallow exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Infrastructure;
using Infrastructure.Interfaces;
using PredictionAPIHandler.Handlers;
using PredictionDTO;
using PredictionDTO.FEResponse;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Tags;
using PropertiesEngine;
using Utilities;
using VenueSynthesisService.Interfaces;
using PropertyUpdateRequestModel = PredictionAPIHandler.Handlers.PropertyUpdateRequestModel;

namespace PredictionAPI.PropertiesProvider
{
    public partial class SpatHeadPropertiesHandler : ISpatHeadPropertiesHandler
    {
        /// <summary>
        /// The Spathead template is read once here; each GetPropertyModels call fills a clone of it
        /// instead of the stored model.
        /// </summary>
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

        /// <summary>
        /// Always returns the single key "Spathead"; its list holds one model, or stays empty when
        /// no geometry id results, the geometry is not found, or an exception is caught.
        /// </summary>
        public Dictionary<string, List<PropertyModel>> GetPropertyModels(List<string> args, bool isPartial = false)
        {
            var propertyModels = new Dictionary<string, List<PropertyModel>>();
            try
            {
                var spatheadPropertyModel = new List<PropertyModel>();
                propertyModels.Add("Spathead", spatheadPropertyModel);

                // The first id decides: if it starts with "t_", every id is treated as a tag. For
                // example, ["t_3"] becomes the geometry ids returned for t_3 and its child tags.
                if (args[0].StartsWith("t_"))
                {
                    var allTagIds = GetAllChildTags(args);
                    args = _planeService.GetSpecialGeometryIdsByTagIds(allTagIds);
                }
                // Needed because the tag lookup can return an empty list; only the first geometry
                // id is used.
                if (args.Any())
                {
                    var specialGeometryId = args[0];
                    var specialGeometry = _specialGeometryService.GetSpecialGeometry(specialGeometryId);
                    if (specialGeometry != null)
                    {
                        var availableTags = _planeService.GetAvailableTags();
                        var spatHeadDefaultModel = (PropertyModel)_defaultModel.Clone();
                        GetTag(spatHeadDefaultModel, specialGeometry, availableTags);
                        GetAngle(spatHeadDefaultModel, specialGeometry);
                        var unitConversionRequired = _appSettingsHandler.UnitConversionRequired();
                        GetPositionProperties(specialGeometry, spatHeadDefaultModel, unitConversionRequired);
                        spatheadPropertyModel.Add(spatHeadDefaultModel);
                    }
                }
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, $"Exception in {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
            }

            return propertyModels;
        }
        /// <summary>
        /// Collects the child ids that GetChildTagIdsRecursively finds for each given tag, adds the
        /// given tags and drops repeats. For example, t_1 with children t_2 and t_3, plus t_2 with
        /// none, gives t_2, t_3 and t_1 once each.
        /// </summary>
        private List<string> GetAllChildTags(List<string> args)
        {
            List<string> allTags = new List<string>();
            foreach (var arg in args)
            {
                List<string> childTagIds = new List<string>();
                _planeService.GetChildTagIdsRecursively(arg, ref childTagIds);
                allTags.AddRange(childTagIds);
            }
            allTags.AddRange(args);
            var distinctTags = allTags.Distinct().ToList();
            return distinctTags;
        }
        /// <summary>
        /// With conversion on, the value, Min and Max are all converted from meters to feet and
        /// truncated, and the unit becomes "ft", so the bounds match the value; 10 m is about 32.8
        /// ft before truncation. Without conversion, only the values are truncated.
        /// </summary>
        private void GetPositionProperties(SpecialGeometry specialGeometry, PropertyModel model, bool unitConversionRequired)
        {
            var x = model.GetProperty("posX");
            var y = model.GetProperty("posY");
            var z = model.GetProperty("posZ");
            if (unitConversionRequired)
            {
                x.Value = specialGeometry.X.ConvertMetersToFeet().TruncateValue();
                y.Value = specialGeometry.Y.ConvertMetersToFeet().TruncateValue();
                z.Value = specialGeometry.Z.ConvertMetersToFeet().TruncateValue();
                x.Metadata.Unit = "ft";
                y.Metadata.Unit = "ft";
                z.Metadata.Unit = "ft";
                x.Min = x.Min.ConvertMetersToFeet().TruncateValue();
                x.Max = x.Max.ConvertMetersToFeet().TruncateValue();
                y.Min = y.Min.ConvertMetersToFeet().TruncateValue();
                y.Max = y.Max.ConvertMetersToFeet().TruncateValue();
                z.Min = z.Min.ConvertMetersToFeet().TruncateValue();
                z.Max = z.Max.ConvertMetersToFeet().TruncateValue();
            }
            else
            {
                x.Value = specialGeometry.X.TruncateValue();
                y.Value = specialGeometry.Y.TruncateValue();
                z.Value = specialGeometry.Z.TruncateValue();
            }
        }
        /// <summary>
        /// HAngle is stored as a string and is never unit-converted.
        /// </summary>
        private void GetAngle(PropertyModel model, SpecialGeometry specialGeometry)
        {
            var hangle = model.GetProperty("HAngle");
            hangle.Value = Convert.ToString(specialGeometry.HAngle.TruncateValue());
        }

        /// <summary>
        /// Only queues the work: ids and properties are wrapped with requestId and handed to
        /// VenueRequestQueueHandler together with the private overload, which performs the update
        /// when the queue runs it.
        /// </summary>
        public void UpdatePropertyModels(List<string> assetIds, Dictionary<string, string> properties, string requestId)
        {
            var queueItem = new PropertyUpdateRequestModel() { AssetIds = assetIds, Properties = properties };
            var queueData = new RequestQueueDataForVenue(queueItem, requestId);
            Action<object> act = UpdatePropertyModels;
            VenueRequestQueueHandler.ProcessRequest(requestId, queueData, act);
        }

        /// <summary>
        /// Queue callback; data must be a RequestQueueDataForVenue wrapping a
        /// PropertyUpdateRequestModel, or the casts throw into the catch.
        /// </summary>
        private void UpdatePropertyModels(object data)
        {
            try
            {
                var requestData = (RequestQueueDataForVenue)data;
                var queueItem = (PropertyUpdateRequestModel)requestData._queueItem;
                var properties = queueItem.Properties;
                var targetIds = queueItem.AssetIds;
                // Only the first entry of properties is applied, to every target id; further
                // entries are ignored.
                string property = properties.FirstOrDefault().Key;
                string value = properties.FirstOrDefault().Value;

                // If the first id is a tag, all ids are treated as tags and swapped for their
                // geometry ids. Child tags are expanded too, as in GetPropertyModels.
                if (targetIds[0].StartsWith("t_"))
                {
                    targetIds = _planeService.GetSpecialGeometryIdsByTagIds(GetAllChildTags(targetIds));
                }

                _specialGeometryService.UpdateSpatPropertyTransaction(targetIds, property, value);

                // For any key containing "tagName", it sends an UpdateTagResponse with the
                // affected geometry ids, the new tag id as target and the current tag list, then
                // fires the hide/solo state change for those geometries.
                if (properties.FirstOrDefault().Key.Contains("tagName"))
                {
                    UpdateTagResponse updateTagResponse = new UpdateTagResponse
                    {
                        ImpactedSpecialGeometryIds = targetIds,
                        TargetTagId = properties.FirstOrDefault().Value,
                        Tags = _planeService.GetTags()
                    };
                    var tagUpdateMessage = new UpdateTagResponseDto(updateTagResponse, "prediction.geometry.deletetag", "SUCCESS");
                    _solrozoManager.SendMessageAsync(tagUpdateMessage);
                    _predictionEvents.FireTagsHideAndSoloStateChanged(this, new TagsObjectsHideStateEventArgs() { GeometryIds = targetIds });
                }
                // Fires for every update; keys that GetUpdatedUserAction does not know give an
                // empty action note.
                _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(GetUpdatedUserAction(properties.FirstOrDefault())));
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, $"Exception in {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
            }

        }

        /// <summary>
        /// Builds one dropdown of every available tag as an id and a label; DropdownOption holds
        /// the current tag's name, while Value holds its id.
        /// </summary>
        private void GetTag(PropertyModel model, SpecialGeometry specialGeometry, Dictionary<string, string> availableTags)
        {
            var property = model.GetProperty("tagName");
            List<DropdownValuesList> dropdownValues = new List<DropdownValuesList>();
            DropdownValuesList tags = new DropdownValuesList();

            foreach (var tag in availableTags)
            {
                tags.DropdownValues.Add(new DropdownValues { Id = tag.Key, Label = tag.Value });
            }

            var tagName = _tagsService.GetTagName(specialGeometry.TagId);
            // The "MasterTag" name is shown as an empty selection.
            tagName = tagName == "MasterTag" ? string.Empty : tagName;
            tags.DropdownOption = tagName;
            dropdownValues.Add(tags);

            property.PossibleValues = dropdownValues.ToArray();
            property.Value = specialGeometry.TagId;

            // Under .NET, macOS reports PlatformID.Unix just as Linux does, so both get the "Cmd +
            // T" shortcut text.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                property.Metadata.ActionableValues.ActionShortCut = "Cmd + T";
            }
        }
        /// <summary>
        /// Maps the key, case-sensitively, to a note: ("posX", "2.5") gives "Updated SPAT position
        /// X : 2.5", and any unlisted key gives an empty string.
        /// </summary>
        private string GetUpdatedUserAction(KeyValuePair<string, string> property)
        {
            var actionNote = string.Empty;
            var key = property.Key;
            var value = property.Value;
            switch (property.Key)
            {
                case "tagName":
                    actionNote = $"Updated SPAT Tag {value}";
                    break;
                case "posX":
                    actionNote = $"Updated SPAT position X : {value}";
                    break;
                case "posY":
                    actionNote = $"Updated SPAT position Y : {value}";
                    break;
                case "posZ":
                    actionNote = $"Updated SPAT position Z : {value}";
                    break;
                case "HAngle":
                    actionNote = $"Updated SPAT HAngle : {value}";
                    break;
            }
            return actionNote;
        }
    }
}
