/*
 * Builds the property panel model for a curved balcony special object and applies edits made in
 * that panel. GetPropertyModels loads the balcony for the first id, clones the "Curved" template
 * and fills plane, width, position, range-finder and name entries, showing feet when the app
 * settings ask for unit conversion. The front-width minimum and rear-width maximum are linked to
 * the spread of depth values in the object's 2D data. Edits arrive through the public
 * UpdatePropertyModels, which only queues the request; the queued private overload then sends
 * plane-level keys in bulk to every plane inside the objects and hands other keys to
 * UpdatePropertyModel for renaming or tag changes. Each applied change fires a venue-changed event
 * carrying a user-action message.
 */
using PropertiesEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using VenueSynthesisService.Interfaces;
using Infrastructure.Interfaces;
using Infrastructure;
using PredictionDTO.SpecialObject;
using PredictionDTO.RequestsDTO;
using PredictionDTO.FEResponse;
using PredictionAPIHandler.Handlers;

namespace PredictionAPI.PropertiesProvider
{
    /// <summary>
    /// Implementation for SO Balcony properties
    /// </summary>
    /// <seealso cref="PropertiesEngine.IPropertyHandler" />
    public class BalconyPropertiesHandler : SOPropertiesHandler, IBalconyPropertiesHandler
    {
        /// <summary>
        /// Only part of the services go to the base constructor; all of them are also kept in
        /// fields read by the methods below, and _defaultModel is the "Curved" template that every
        /// GetPropertyModels call clones instead of filling it directly.
        /// </summary>
        public BalconyPropertiesHandler(PropertiesEngine.IAssetPropertyMetadataProcessor assetPropertyMetadataProcessor, ISpecialObjectService specialObjectService, IPredictionEvents predictionEvents, IAppSettingsHandler appSettingsHandler, IGeometryService geometryService, ISplPersistencyHandler splPersistencyHandler, ISolrozoManager solrozoManager, VenueSynthesisService.Interfaces.IProbesService probesService, VenueSynthesisService.Interfaces.ITagsService tagsService) : base(geometryService, tagsService, solrozoManager, splPersistencyHandler, specialObjectService, predictionEvents)
        {
            _specialObjectService = specialObjectService;
            _defaultModel = assetPropertyMetadataProcessor.GetProperty("Curved");
            _predictionEvents = predictionEvents;
            _appSettingsHandler = appSettingsHandler;
            _geometryService = geometryService;
            _splPersistencyHandler = splPersistencyHandler;
            _solrozoManager = solrozoManager;
            _probesService = probesService;
            _tagsService = tagsService;
        }

        /// <summary>
        /// Gets the property models.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <param name="isPartial">isPartial.</param>
        /// <returns>List of Property Objects</returns>
        public Dictionary<string, List<PropertyModel>> GetPropertyModels(List<string> args, bool isPartial = false)
        {
            // The result always holds a "Curved" key, and its list stays empty when no balcony is
            // found for the id.
            Dictionary<string, List<PropertyModel>> iDictionary = new Dictionary<string, List<PropertyModel>>();
            List<PropertyModel> propertiesList = new List<PropertyModel>();
            iDictionary.Add("Curved", propertiesList);

            bool unitConversationRequired = _appSettingsHandler.UnitConversionRequired();
            // Only the first id in args is looked up, so with several ids selected the panel shows
            // the first balcony alone.
            BalconySpecialObjectDTO? balconySpecialObject = _specialObjectService.GetBalconySOUsingId(args.FirstOrDefault(), unitConversationRequired);
            if (balconySpecialObject != null)
            {
                var model = (PropertiesEngine.PropertyModel)_defaultModel.Clone();
                // isReadonly is fixed to false here, so every editable entry below comes out
                // enabled.
                bool isReadonly = false;
                var patchList = balconySpecialObject.PlaneIds.ToArray();
                string firstPId = balconySpecialObject.PlaneIds.Any() ? patchList[0] : "";
                HandlePlaneTypeProperties(args, model, isReadonly, patchList, firstPId);

                GetObjectParameters(model, balconySpecialObject, isReadonly, unitConversationRequired);
                GetSOName(model, balconySpecialObject.Name, isReadonly);

                propertiesList.Add(model);
            }

            return iDictionary;
        }


        /// <summary>
        /// Gets the name of the balconies so.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="name">Name</param>
        /// <param name="isReadonly">check if read only.</param>
        private void GetSOName(PropertyModel model, string name, bool isReadonly)
        {
            var enabledText = isReadonly ? Convert.ToString(ControlState.disabled) : "enabled";
            var b_name = model.GetProperty("specialObjectName");
            b_name.Value = name;
            b_name.ReadOnly = isReadonly;
            b_name.State = enabledText;
        }

        /// <summary>
        /// Gets the balconies so parameters.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="balconySpecialObject">The balcony speciall object.</param>
        /// <param name="isReadonly">check if read only.</param>
        /// <param name="unitConversionRequired">For US units.</param>
        private void GetObjectParameters(PropertyModel model, BalconySpecialObjectDTO? balconySpecialObject, bool isReadonly, bool unitConversionRequired)
        {
            var enabledText = isReadonly ? Convert.ToString(ControlState.disabled) : "enabled";
            // Range-finder entries are hidden in Depth_Height SOC mode; in any other mode they
            // follow the same enabled/disabled state as the rest.
            var showEnabledText = _specialObjectService.GetSocMode() == VenueEnums.SocMode.Depth_Height ? "hidden" : enabledText;

            // result is the depth spread, already in the display unit; isDepthAnyWidthValue is
            // false when fewer than two depth values exist, and the width limits then fall back to
            // the fixed 1 to 1000 range.
            var result = GetDepthMaxMinDifferenceValueForBalcony(balconySpecialObject, unitConversionRequired, out var isDepthAnyWidthValue);
            var b_discretization = model.GetProperty("discretization");
            var b_fw = model.GetProperty("frontWidth");
            var b_rw = model.GetProperty("rearWidth");
            var b_stype = model.GetProperty("specialObjectType");
            var b_initAngle = model.GetProperty("initAngle");
            var b_initX = model.GetProperty("initX");
            var b_initY = model.GetProperty("initY");
            var b_initZ = model.GetProperty("initZ");
            var b_rangeFinderX = model.GetProperty("rangeFinderX");
            var b_rangeFinderZ = model.GetProperty("rangeFinderZ");
            var b_rangeFinderXName = model.GetProperty("rangeFinderXName");
            var b_rangeFinderZName = model.GetProperty("rangeFinderZName");
            b_discretization.Value = balconySpecialObject.Discretization;
            b_fw.Value = balconySpecialObject.FrontWidth.TruncateValue();
            // With depth data the front-width minimum is rear width minus twice the spread: rear
            // 10 and spread 2 give a minimum of 6, while rear 3 and spread 2 give -1, which
            // GetFWMinValue turns into the unit's minimum of 1.
            b_fw.Min = isDepthAnyWidthValue ? GetFWMinValue(balconySpecialObject.RearWidth, result, unitConversionRequired) : GetMinMaxValueBasedOnUnit(unitConversionRequired, 1);
            b_fw.Max = GetMinMaxValueBasedOnUnit(unitConversionRequired, 1000);
            b_rw.Value = balconySpecialObject.RearWidth.TruncateValue();
            b_rw.Min = GetMinMaxValueBasedOnUnit(unitConversionRequired, 1);
            // With depth data the rear-width maximum is front width plus twice the spread, capped
            // at the 1000 limit: front 6 and spread 2 give a maximum of 10.
            b_rw.Max = isDepthAnyWidthValue ? GetRWMaxValue(balconySpecialObject.FrontWidth, result, unitConversionRequired) : GetMinMaxValueBasedOnUnit(unitConversionRequired, 1000);
            b_stype.Value = "Curved";
            b_initAngle.Value = balconySpecialObject.InitAngle;
            b_initX.Value = balconySpecialObject.InitX.TruncateValue();
            b_initY.Value = balconySpecialObject.InitY.TruncateValue();
            b_initZ.Value = balconySpecialObject.InitZ.TruncateValue();
            b_rangeFinderX.Value = balconySpecialObject.RangeFinderX.TruncateValue();
            b_rangeFinderZ.Value = balconySpecialObject.RangeFinderZ.TruncateValue();

            b_discretization.ReadOnly = isReadonly;
            b_fw.ReadOnly = isReadonly;
            b_rw.ReadOnly = isReadonly;
            b_initAngle.ReadOnly = isReadonly;
            b_initX.ReadOnly = isReadonly;
            b_initY.ReadOnly = isReadonly;
            b_initZ.ReadOnly = isReadonly;
            // The special-object type is always read-only and disabled, whatever isReadonly says.
            b_stype.ReadOnly = true;

            b_discretization.State = enabledText;
            b_fw.State = enabledText;
            b_rw.State = enabledText;
            b_initAngle.State = enabledText;
            b_initX.State = enabledText;
            b_initY.State = enabledText;
            b_initZ.State = enabledText;

            b_rangeFinderX.State = showEnabledText;
            b_rangeFinderZ.State = showEnabledText;
            b_rangeFinderXName.State = showEnabledText;
            b_rangeFinderZName.State = showEnabledText;
            b_stype.State = Convert.ToString(ControlState.disabled);

            // The width limits above were already produced in the display unit by
            // GetMinMaxValueBasedOnUnit, so this block only relabels the units and converts the
            // template's metre limits for positions and range finders.
            if (unitConversionRequired)
            {
                b_fw.Metadata.Unit = "ft";
                b_rw.Metadata.Unit = "ft";
                b_initX.Metadata.Unit = "ft";
                b_initY.Metadata.Unit = "ft";
                b_initZ.Metadata.Unit = "ft";
                b_rangeFinderX.Metadata.Unit = "ft";
                b_rangeFinderZ.Metadata.Unit = "ft";
                b_initX.Min = b_initX.Min.ConvertMetersToFeet().TruncateValue();
                b_initX.Max = b_initX.Max.ConvertMetersToFeet().TruncateValue();
                b_initY.Min = b_initY.Min.ConvertMetersToFeet().TruncateValue();
                b_initY.Max = b_initY.Max.ConvertMetersToFeet().TruncateValue();
                b_initZ.Min = b_initZ.Min.ConvertMetersToFeet().TruncateValue();
                b_initZ.Max = b_initZ.Max.ConvertMetersToFeet().TruncateValue();
                b_rangeFinderX.Min = b_rangeFinderX.Min.ConvertMetersToFeet().TruncateValue();
                b_rangeFinderX.Max = b_rangeFinderX.Max.ConvertMetersToFeet().TruncateValue();
                b_rangeFinderZ.Min = b_rangeFinderZ.Min.ConvertMetersToFeet().TruncateValue();
                b_rangeFinderZ.Max = b_rangeFinderZ.Max.ConvertMetersToFeet().TruncateValue();
            }
        }


        /// <summary>
        /// In metric mode val is returned unchanged; in feet mode it is read as metres, converted
        /// and truncated, so the fixed limits 1 and 1000 follow the display unit.
        /// </summary>
        private double GetMinMaxValueBasedOnUnit(bool unitConversionRequired, double val)
        {
            return !unitConversionRequired ? val :
                val.ConvertMetersToFeet().TruncateValue();
        }

        /// <summary>
        /// depthMaxMinDifferenceValue comes from GetDepthMaxMinDifferenceValueForBalcony in the
        /// same unit as frontWidth, and only the upper bound is clamped because the sum of two
        /// non-negative inputs cannot drop below zero.
        /// </summary>
        private double GetRWMaxValue(double frontWidth, double depthMaxMinDifferenceValue, bool unitConversionRequired)
        {
            double maxValue = GetMinMaxValueBasedOnUnit(unitConversionRequired, 1000);
            double upadtedRearWidth = frontWidth + (depthMaxMinDifferenceValue * 2);
            upadtedRearWidth = upadtedRearWidth > maxValue ? maxValue : upadtedRearWidth;
            return upadtedRearWidth.TruncateValue();

        }

        private double GetFWMinValue(double rearWidth, double depthMaxMinDifferenceValue, bool unitConversionRequired)
        {
            double minValue = GetMinMaxValueBasedOnUnit(unitConversionRequired, 1);
            double maxValue = GetMinMaxValueBasedOnUnit(unitConversionRequired, 1000);
            double upadtedFrontWidth = rearWidth - (depthMaxMinDifferenceValue * 2);
            // A result of zero or less becomes the unit's minimum, one above the maximum is
            // capped, and anything else is kept, before truncation.
            upadtedFrontWidth = upadtedFrontWidth <= 0 ? minValue : upadtedFrontWidth > maxValue ? maxValue : upadtedFrontWidth;
            return upadtedFrontWidth.TruncateValue();

        }

        /// <summary>
        /// Returns the highest minus the lowest non-null depth among the object's 2D data entries;
        /// for depths 2.5, 4 and 3 it returns 1.5. With fewer than two depths it returns 0 and sets
        /// the out flag to false. In feet mode the spread is converted but not truncated.
        /// </summary>
        private double GetDepthMaxMinDifferenceValueForBalcony(BalconySpecialObjectDTO balconySpecialObject, bool unitConversationRequired, out bool balconyHasPlanes)
        {
            var value = 0.0D;
            balconyHasPlanes = true;
            var specialObject2DData = _specialObjectService.GetSpecialObject2DData(balconySpecialObject.Id);
            List<double> depthList = new List<double>();
            foreach (var item in specialObject2DData.Values)
            {
                // Entries without a depth are skipped, so they neither count toward the two-value
                // minimum nor affect the spread.
                if (item.Depth != null)
                    depthList.Add(Convert.ToDouble(item.Depth));
            }
            if (depthList.Count > 1)
                value = depthList.Max() - depthList.Min();
            else
                balconyHasPlanes = false;
            if (!unitConversationRequired)
            {
                return value;
            }
            return value.ConvertMetersToFeet();
        }

        /// <summary>
        /// Only the first property is read: a key containing "specialObjectName" renames the object
        /// and fires a venue-changed event, and any other key goes to HandleTagNameUpdate. An empty
        /// dictionary yields a default pair whose null Key makes Contains throw; like any other
        /// exception it is logged and swallowed, so a caller looping over assets moves on to the
        /// next one.
        /// </summary>
        public void UpdatePropertyModel(string assetId, Dictionary<string, string> properties, string requestId)
        {
            try
            {
                KeyValuePair<string, string> firstProperty = properties.FirstOrDefault();
                if (firstProperty.Key.Contains("specialObjectName"))
                {
                    if (firstProperty.Key.Contains("specialObjectName"))
                    {
                        var renameSoWithUserActionModel = new RenameRequestModel()
                        {
                            Id = assetId,
                            Name = firstProperty.Value
                        };
                        _specialObjectService.RenameSoc(renameSoWithUserActionModel);
                        // The user-action text is built from the new name, and the event is fired
                        // only after RenameSoc has returned.
                        var userActionMsg = _specialObjectService.GetUserActionOnPropertyChange("Curved", firstProperty.Value);
                        _predictionEvents.FireVenueChangedEvent(this, new PredictionAPIHandler.Handlers.UserActionEventArgs(userActionMsg));
                    }
                }
                else
                {
                    HandleTagNameUpdate(assetId, properties, firstProperty);
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Nothing is applied here: the request is wrapped with its id and handed to
        /// VenueRequestQueueHandler, which runs the private UpdatePropertyModels overload as the
        /// callback.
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

        /// <summary>
        /// Runs as the queued callback, and only the first property's key picks the branch. This
        /// method has no try/catch, so exceptions from the two plane branches reach the queue
        /// handler.
        /// </summary>
        private void UpdatePropertyModels(object data)
        {
            // Timing is started only when RunTimers is set, and it is stopped and logged only in
            // the planeType branch.
            if (AppSettingsHelper.RunTimers)
            {
                _stopwatch.Restart();
            }
            RequestQueueDataForVenue requestInfo = (RequestQueueDataForVenue)data;
            PropertyUpdateRequestModel requestModel = (PropertyUpdateRequestModel)requestInfo._queueItem;
            var firstProperty = requestModel.Properties.FirstOrDefault();
            var key = firstProperty.Key;
            var value = firstProperty.Value;
            // These keys are exact matches, so the later Contains("planeType") check is true only
            // for the "planeType" key itself.
            if (key.Equals("planeType") || key.Equals("ListeningHeight") || key.Equals("includeInMapping"))
            {
                // The selected balcony ids are expanded to the plane and image keys inside them,
                // and the value is written to all of them in one bulk call.
                var planeAssetKeys = _specialObjectService.GetPlanesAndImagesInsideObjects(requestModel.AssetIds);
                UpdateBulkPlaneProperty(planeAssetKeys, key, value);
                HideLoader();

                if (key.Contains("planeType"))
                {
                    // Only a plane-type change sends the planepropertiesupdated message through
                    // the Solrozo manager, listing the balcony ids rather than the expanded plane
                    // keys.
                    var response = new PropertyReloadResponseDTO(requestModel.AssetIds,
                        "prediction.geometry.planepropertiesupdated", "SUCCESS", "");
                    _solrozoManager.SendMessageAsync(response);
                    if (AppSettingsHelper.RunTimers)
                    {
                        _stopwatch.Stop();
                        PredictionLogger.Information(
                            "*** Total time taken in Solrozo for Balcony Plane Type update is: "
                            + _stopwatch.Elapsed.TotalMilliseconds);
                    }
                }
                // With more than one asset the message gets an empty id and the multi-select flag;
                // with one asset it gets that asset's id.
                string userAction = GetUpdatedUserAction(requestModel.AssetIds.Count > 1 ? string.Empty : requestModel.AssetIds.FirstOrDefault(), firstProperty, requestModel.AssetIds.Count > 1);
                _predictionEvents.FireVenueChangedEvent(this, new PredictionAPIHandler.Handlers.UserActionEventArgs(userAction));
                // Probes on the touched planes are removed after these three keys change; the
                // isSolid branch below leaves probes in place.
                _probesService.RemoveAllProbesOnPlaneTransaction(planeAssetKeys);
            }
            else if (key.Equals("isSolid"))
            {
                var planeAssetKeys = _specialObjectService.GetPlanesAndImagesInsideObjects(requestModel.AssetIds);
                // isSolid is written through the geometry service's bulk transaction rather than
                // UpdateBulkPlaneProperty, and no Solrozo message is sent.
                _geometryService.UpdateBulkPlanePropertyTransaction(planeAssetKeys, key, value);
                HideLoader();
                string userAction = GetUpdatedUserAction(requestModel.AssetIds.Count > 1 ? string.Empty : requestModel.AssetIds.FirstOrDefault(), firstProperty, requestModel.AssetIds.Count > 1);
                _predictionEvents.FireVenueChangedEvent(this, new PredictionAPIHandler.Handlers.UserActionEventArgs(userAction));
            }
            else
            {
                // Other keys are applied one asset at a time, and UpdatePropertyModel fires its
                // own event for each asset, with the queue item's identifier passed as the request
                // id.
                foreach (var assetId in requestModel.AssetIds)
                {
                    UpdatePropertyModel(assetId, requestModel.Properties, requestInfo._itemIdentifier);
                }
            }
        }
    }
}
