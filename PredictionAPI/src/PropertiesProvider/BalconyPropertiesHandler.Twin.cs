/*
 * Builds the editable property panel for a curved balcony special object and applies edits made to
 * it. GetPropertyModels loads the balcony by the first id and clones the default curved model. It
 * fills in the name, geometry and width fields, deriving the width bounds from the spread of plane
 * depths so that the front and rear widths constrain each other. Updates enter through the public
 * UpdatePropertyModels, which queues the request. The queued callback then sends plane-level keys
 * to every plane inside the selected objects, and passes other keys one asset at a time to
 * UpdatePropertyModel for renames or tag changes. Only the first entry of each properties
 * dictionary is acted on.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using PredictionAPI.PropertiesProvider;
using PredictionAPIHandler.Handlers;
using PredictionDTO.FEResponse;
using PredictionDTO.RequestsDTO;
using PredictionDTO.SpecialObject;
using PropertiesEngine;
using System.Reflection;
using Utilities;
using VenueSynthesisService;
using VenueSynthesisService.Interfaces;
using static PropertiesEngine.PropertyMetadata;
using static Utilities.VenueEnums;

namespace PredictionAPI.PropertiesProvider
{
    /// <summary>
    /// Hands the geometry, tag, messaging, persistence and special-object services to
    /// SOPropertiesHandler, and adds the curved-object defaults and the width limits on top.
    /// </summary>
    public class BalconyPropertiesHandler : SOPropertiesHandler, IBalconyPropertiesHandler
    {
        /// <summary>
        /// Width limits are in meters. GetMinMaxValueBasedOnUnit turns them into truncated feet
        /// when unit conversion is required.
        /// </summary>
        private const double minWidth = 1d;
        private const double maxWidth = 1000d;

        public BalconyPropertiesHandler(IAssetPropertyMetadataProcessor assetPropertyMetadataProcessor, ISpecialObjectService specialObjectService, IPredictionEvents predictionEvents, IAppSettingsHandler appSettingsHandler, VenueSynthesisService.Interfaces.IGeometryService geometryService, ISplPersistencyHandler splPersistencyHandler, ISolrozoManager solrozoManager, IProbesService probesService, ITagsService tagsService) : base(geometryService, tagsService, solrozoManager, splPersistencyHandler, specialObjectService, predictionEvents)
        {
            this._specialObjectService = specialObjectService;
            // The curved-object metadata model is a template. Each GetPropertyModels call works on
            // a Clone of it.
            this._defaultModel = assetPropertyMetadataProcessor.GetProperty(PropertyKeys.Curved);
            this._predictionEvents = predictionEvents;
            this._appSettingsHandler = appSettingsHandler;
            this._geometryService = geometryService;
            this._splPersistencyHandler = splPersistencyHandler;
            this._solrozoManager = solrozoManager;
            this._probesService = probesService;
            this._tagsService = tagsService;
        }

        public Dictionary<string, List<PropertyModel>> GetPropertyModels(List<string> args, bool isPartial = false)
        {
            Dictionary<string, List<PropertyModel>> propertyModelCollection = new Dictionary<string, List<PropertyModel>>();
            List<PropertyModel> propertyModels = new List<PropertyModel>();
            propertyModelCollection.Add(PropertyKeys.Curved, propertyModels); // Static as this will always take one value
            bool unitConversionRequired = _appSettingsHandler.UnitConversionRequired();

            // Only the first selected id is looked up, so a multi-selection shows the first
            // balcony's values. When no balcony is found, the list under the Curved key is
            // returned empty.
            var balconySpecialObject = _specialObjectService.GetBalconySOUsingId(args.FirstOrDefault(), unitConversionRequired);
            if (balconySpecialObject != null)
            {
                PropertyModel model = (PropertyModel)_defaultModel.Clone();

                // With false, every state computed from this flag resolves to enabled, and no
                // field is locked except the object type.
                var isReadonly = false;

                var planeIds = balconySpecialObject.PlaneIds.ToArray();
                // The first plane id is used as the wall plane. The fallback is an empty string,
                // so First() is never called on an empty sequence.
                var wallPlaneId = balconySpecialObject.PlaneIds.Any() ? planeIds.First() : "";
                HandlePlaneTypeProperties(args, model, isReadonly, planeIds, wallPlaneId);

                GetObjectParameters(model, balconySpecialObject, isReadonly, unitConversionRequired);

                GetSOName(model, balconySpecialObject.Name, isReadonly);

                propertyModels.Add(model);
            }

            return propertyModelCollection;
        }
        private void GetSOName(PropertyModel model, string name, bool isReadonly)
        {
            // Both enum names become strings: disabled when read-only, enabled otherwise.
            var state = isReadonly ? Convert.ToString(ControlState.disabled) : DisplayState.enabled.ToString();
            var nameProperty = model.GetProperty(MetadataKeys.SpecialObjectName);
            nameProperty.Value = name;
            nameProperty.ReadOnly = isReadonly;
            nameProperty.State = state;
        }

        private void GetObjectParameters(PropertyModel model, BalconySpecialObjectDTO balconySpecialObject, bool isReadonly, bool unitConversionRequired)
        {
            var state = isReadonly ? Convert.ToString(ControlState.disabled) : DisplayState.enabled.ToString();
            // The range-finder fields follow the edit state only in write mode. In any other mode
            // they are hidden.
            var rangeFinderState = _specialObjectService.GetSocMode() == SocMode.WriteMode ? state : DisplayState.hidden.ToString();
            // This must run before the width bounds below, because it supplies both the depth
            // spread and whether at least two plane depths exist.
            var depthMaxMinDifferenceValue = GetDepthMaxMinDifferenceValueForBalcony(balconySpecialObject, unitConversionRequired, out bool balconyHasPlanes);

            var discretization = model.GetProperty(MetadataKeys.Discretization);
            var frontWidth = model.GetProperty(MetadataKeys.FrontWidth);
            var rearWidth = model.GetProperty(MetadataKeys.RearWidth);
            var objectType = model.GetProperty(MetadataKeys.SpecialObjectType);
            var initAngle = model.GetProperty(MetadataKeys.InitAngle);
            var initX = model.GetProperty(MetadataKeys.InitX);
            var initY = model.GetProperty(MetadataKeys.InitY);
            var initZ = model.GetProperty(MetadataKeys.InitZ);
            var rangeFinderX = model.GetProperty(MetadataKeys.RangeFinderX);
            var rangeFinderZ = model.GetProperty(MetadataKeys.RangeFinderZ);
            var rangeFinderXName = model.GetProperty(MetadataKeys.RangeFinderXName);
            var rangeFinderZName = model.GetProperty(MetadataKeys.RangeFinderZName);


            discretization.Value = balconySpecialObject.Discretization;
            frontWidth.Value = balconySpecialObject.FrontWidth.TruncateValue();
            // When plane depths exist, the front minimum is the rear width minus twice the spread.
            // Otherwise it falls back to the plain minimum width. For example, a rear width of 10
            // and a spread of 1.5 give a front minimum of 7.
            frontWidth.Min = balconyHasPlanes ? GetFWMinValue(balconySpecialObject.RearWidth, depthMaxMinDifferenceValue, unitConversionRequired) : GetMinMaxValueBasedOnUnit(unitConversionRequired, minWidth);
            frontWidth.Max = GetMinMaxValueBasedOnUnit(unitConversionRequired, maxWidth);
            rearWidth.Value = balconySpecialObject.RearWidth.TruncateValue();
            rearWidth.Min = GetMinMaxValueBasedOnUnit(unitConversionRequired, minWidth);
            // The rear maximum mirrors this: the front width plus twice the spread, capped at the
            // maximum width. For example, a front width of 10 and a spread of 1.5 give 13.
            rearWidth.Max = balconyHasPlanes ? GetRWMaxValue(balconySpecialObject.FrontWidth, depthMaxMinDifferenceValue, unitConversionRequired) : GetMinMaxValueBasedOnUnit(unitConversionRequired, maxWidth);
            objectType.Value = PropertyKeys.Curved;
            initAngle.Value = balconySpecialObject.InitAngle;
            initX.Value = balconySpecialObject.InitX.TruncateValue();
            initY.Value = balconySpecialObject.InitY.TruncateValue();
            initZ.Value = balconySpecialObject.InitZ.TruncateValue();
            rangeFinderX.Value = balconySpecialObject.RangeFinderX.TruncateValue();
            rangeFinderZ.Value = balconySpecialObject.RangeFinderZ.TruncateValue();

            discretization.ReadOnly = isReadonly;
            frontWidth.ReadOnly = isReadonly;
            rearWidth.ReadOnly = isReadonly;
            initAngle.ReadOnly = isReadonly;
            initX.ReadOnly = isReadonly;
            initY.ReadOnly = isReadonly;
            initZ.ReadOnly = isReadonly;
            // The object type is always locked and disabled, whatever isReadonly says, since its
            // value is fixed to Curved above.
            objectType.ReadOnly = true;

            discretization.State = state;
            frontWidth.State = state;
            rearWidth.State = state;
            initAngle.State = state;
            initX.State = state;
            initY.State = state;
            initZ.State = state;

            rangeFinderX.State = rangeFinderState;
            rangeFinderZ.State = rangeFinderState;
            rangeFinderXName.State = rangeFinderState;
            rangeFinderZName.State = rangeFinderState;

            objectType.State = Convert.ToString(ControlState.disabled);

            // The width bounds are left alone here because they were already produced in the
            // display unit. The init and range-finder bounds come from the metadata in meters and
            // are converted in place.
            if (unitConversionRequired)
            {
                frontWidth.Metadata.Unit = defaultLengthConversionUnit;
                rearWidth.Metadata.Unit = defaultLengthConversionUnit;
                initX.Metadata.Unit = defaultLengthConversionUnit;
                initY.Metadata.Unit = defaultLengthConversionUnit;
                initZ.Metadata.Unit = defaultLengthConversionUnit;
                rangeFinderX.Metadata.Unit = defaultLengthConversionUnit;
                rangeFinderZ.Metadata.Unit = defaultLengthConversionUnit;

                initX.Min = initX.Min.ConvertMetersToFeet().TruncateValue();
                initX.Max = initX.Max.ConvertMetersToFeet().TruncateValue();
                initY.Min = initY.Min.ConvertMetersToFeet().TruncateValue();
                initY.Max = initY.Max.ConvertMetersToFeet().TruncateValue();
                initZ.Min = initZ.Min.ConvertMetersToFeet().TruncateValue();
                initZ.Max = initZ.Max.ConvertMetersToFeet().TruncateValue();
                rangeFinderX.Min = rangeFinderX.Min.ConvertMetersToFeet().TruncateValue();
                rangeFinderX.Max = rangeFinderX.Max.ConvertMetersToFeet().TruncateValue();
                rangeFinderZ.Min = rangeFinderZ.Min.ConvertMetersToFeet().TruncateValue();
                rangeFinderZ.Max = rangeFinderZ.Max.ConvertMetersToFeet().TruncateValue();
            }
        }

        /// <summary>
        /// Returns the meter limit unchanged, or its truncated foot equivalent when conversion is
        /// required.
        /// </summary>
        private double GetMinMaxValueBasedOnUnit(bool unitConversionRequired, double val)
        {
            if (!unitConversionRequired)
            {
                return val;
            }

            return val.ConvertMetersToFeet().TruncateValue();
        }

        private double GetRWMaxValue(double frontWidth, double depthMaxMinDifferenceValue, bool unitConversionRequired)
        {
            var maxValue = GetMinMaxValueBasedOnUnit(unitConversionRequired, maxWidth);

            // Adds twice the depth spread to the front width, then caps the result at the
            // converted maximum.
            var calculatedRearWidth = frontWidth + (depthMaxMinDifferenceValue * 2);
            var value = calculatedRearWidth > maxValue ? maxValue : calculatedRearWidth;

            return value.TruncateValue();
        }

        private double GetFWMinValue(double rearWidth, double depthMaxMinDifferenceValue, bool unitConversionRequired)
        {
            var minValue = GetMinMaxValueBasedOnUnit(unitConversionRequired, minWidth);
            var maxValue = GetMinMaxValueBasedOnUnit(unitConversionRequired, maxWidth);

            var calculatedFrontWidth = rearWidth - (depthMaxMinDifferenceValue * 2);
            // Non-positive results fall back to the minimum width, and results above the maximum
            // are capped. For example, a rear width of 2 with a spread of 1.5 gives -1, so the
            // minimum is used.
            var value = calculatedFrontWidth <= 0 ? minValue : calculatedFrontWidth > maxValue ? maxValue : calculatedFrontWidth;

            return value.TruncateValue();
        }

        /// <summary>
        /// Reads the 2D data for the balcony's planes and keeps only the planes that have a depth.
        /// With two or more depths, the spread is max minus min; for example, 2.0, 3.5 and 2.5 give
        /// 1.5. With fewer, the spread is 0 and balconyHasPlanes is false, which tells the caller
        /// to use the fixed width bounds. The spread is converted to feet when required, matching
        /// the widths it is combined with.
        /// </summary>
        private double GetDepthMaxMinDifferenceValueForBalcony(BalconySpecialObjectDTO balconySpecialObject, bool unitConversionRequired, out bool balconyHasPlanes)
        {
            var difference = 0.0;
            balconyHasPlanes = true;
            var planes = _specialObjectService.GetSpecialObject2DData(balconySpecialObject.Id);
            var depthsList = new List<double>();
            foreach (SpecialObject2DData plane in planes.Values)
            {
                if (plane.Depth != null)
                {
                    depthsList.Add(Convert.ToDouble(plane.Depth));
                }
            }

            if (depthsList.Count > 1)
            {
                difference = depthsList.Max() - depthsList.Min();
            }
            else
            {
                balconyHasPlanes = false;
            }

            return unitConversionRequired ? difference.ConvertMetersToFeet() : difference;
        }

        /// <summary>
        /// Acts on the first property only. A key containing the name key renames the object and
        /// raises a venue-changed event with the matching user action; any other key goes to
        /// HandleTagNameUpdate. Exceptions are logged and not rethrown, so callers see no failure.
        /// </summary>
        public void UpdatePropertyModel(string assetId, Dictionary<string, string> properties, string requestId)
        {
            try
            {
                var property = properties.FirstOrDefault();
                string key = property.Key;
                if (key.Contains(MetadataKeys.SpecialObjectName))
                {
                    if (key.Contains(MetadataKeys.SpecialObjectName))
                    {
                        var updateSOCNameRequest = new PredictionDTO.RequestsDTO.RenameRequestModel
                        {
                            Id = assetId,
                            Name = property.Value
                        };

                        this._specialObjectService.RenameSoc(updateSOCNameRequest);
                        var action = _specialObjectService.GetUserActionOnPropertyChange(PropertyKeys.Curved, property.Value);

                        _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(action));
                    }
                }
                else
                {
                    HandleTagNameUpdate(assetId, properties, property);
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod().Name}");
            }
        }

        public void UpdatePropertyModels(List<string> assetIds, Dictionary<string, string> properties, string requestId)
        {
            // Packs the ids and properties into a queue item and gives VenueRequestQueueHandler
            // the private overload below as the callback. The actual update happens in that
            // callback.
            var propertiesUpdateRequestModel = new PropertyUpdateRequestModel() { AssetIds = assetIds, Properties = properties };
            var requestItem = new RequestQueueDataForVenue(propertiesUpdateRequestModel, requestId, string.Empty);
            Action<Object> action = new Action<object>(UpdatePropertyModels);
            VenueRequestQueueHandler.ProcessRequest(requestId, requestItem, action);
        }

        private void UpdatePropertyModels(object data)
        {
            // The stopwatch is restarted only when timers are enabled, and only the plane-type
            // branch stops it and logs the time.
            if (Utilities.AppSettingsHelper.RunTimers)
            {
                _stopwatch.Restart();
            }
            RequestQueueDataForVenue request = (RequestQueueDataForVenue)data;
            PropertyUpdateRequestModel requestModel = (PropertyUpdateRequestModel)request._queueItem;
            // Only the first key/value pair is applied, and it is applied to all selected assets.
            var property = requestModel.Properties.FirstOrDefault();
            string key = property.Key;
            string value = property.Value;

            // Plane-level keys are written to every plane and image found inside the selected
            // objects, not to the objects themselves.
            if (key.Equals("planeType") || key.Equals(MetadataKeys.ListeningHeight) || key.Equals(MetadataKeys.IncludeInMapping))
            {
                var balconyPlaneIds = this._specialObjectService.GetPlanesAndImagesInsideObjects(requestModel.AssetIds);
                UpdateBulkPlaneProperty(balconyPlaneIds, key, value);
                HideLoader();

                // A plane-type change also notifies the client through Solrozo, passing the
                // selected object ids.
                if (key.Contains("planeType"))
                {
                    PropertyReloadResponseDTO geometryPlaneResponse = new PropertyReloadResponseDTO(requestModel.AssetIds, "prediction.geometry.planepropertiesupdated", "SUCCESS", "");
                    _solrozoManager.SendMessageAsync(geometryPlaneResponse);

                    if (AppSettingsHelper.RunTimers)
                    {
                        _stopwatch.Stop();
                        PredictionLogger.Information("*** Total time taken in Solrozo for Balcony Plane Type update is: " + _stopwatch.Elapsed.TotalMilliseconds);
                    }
                }
                // With several assets, the action is built without a single asset id and with the
                // multi-selection flag set.
                string action = GetUpdatedUserAction(requestModel.AssetIds.Count > 1 ? string.Empty : requestModel.AssetIds.FirstOrDefault(), property,
                    requestModel.AssetIds.Count > 1);
                _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(action));
                // Probes on the affected planes are removed after the event fires. The IsSolid
                // branch below has no such step.
                _probesService.RemoveAllProbesOnPlaneTransaction(balconyPlaneIds);

            }
            else if (key.Equals(MetadataKeys.IsSolid))
            {
                // Solidity goes straight through the geometry service's bulk transaction instead
                // of UpdateBulkPlaneProperty.
                var balconyPlaneIds = this._specialObjectService.GetPlanesAndImagesInsideObjects(requestModel.AssetIds);
                _geometryService.UpdateBulkPlanePropertyTransaction(balconyPlaneIds, key, value);
                HideLoader();
                string action = GetUpdatedUserAction(requestModel.AssetIds.Count > 1 ? string.Empty : requestModel.AssetIds.FirstOrDefault(), property, 
                    requestModel.AssetIds.Count > 1);
                _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(action));
            }
            else
            {
                // Any other key, such as the name or a tag, is applied per asset through
                // UpdatePropertyModel. That method catches its own exceptions, so one failing
                // asset does not stop the rest.
                foreach (var id in requestModel.AssetIds)
                {
                    UpdatePropertyModel(id, requestModel.Properties, request._itemIdentifier);
                }
            }
        }
    }
}
