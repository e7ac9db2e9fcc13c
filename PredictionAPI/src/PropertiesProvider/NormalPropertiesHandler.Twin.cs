/*
 * Builds the property-panel model for a single "Straight" special object and applies property
 * edits made on one or more such objects. GetPropertyModels clones a metadata template, fills it
 * from the object's DTO through three helpers, and returns it under the "Straight" key. Edits
 * enter through the public UpdatePropertyModels, which wraps them in a queue request. The queue
 * then calls the private overload, which routes on the first property key to bulk plane updates, a
 * geometry transaction, or per-object rename and tag handling. The constructor stores the injected
 * services in fields that these paths and the base-class helpers share.
 */
using System.Reflection;
using Infrastructure;
using Infrastructure.Interfaces;
using Newtonsoft.Json.Linq;
using PredictionAPIHandler.Handlers;
using PredictionDTO.FEResponse;
using PredictionDTO.GeometryDTO;
using PredictionDTO.RequestsDTO;
using PredictionDTO.SpecialObject;
using PredictionSystems.SO.MechConfigureService.Interfaces;
using PropertiesEngine;
using Utilities;
using VenueSynthesisService.Interfaces;
using static Utilities.VenueEnums;

namespace PredictionAPI.PropertiesProvider
{
    public class NormalPropertiesHandler : SOPropertiesHandler, INormalPropertiesHandler
    {
        /// <summary>
        /// Besides passing the services to the base constructor, it assigns them to the shared
        /// fields again and loads the "Straight" property template once, so every later read starts
        /// from the same metadata.
        /// </summary>
        public NormalPropertiesHandler(
            IAssetPropertyMetadataProcessor assetPropertyMetadataProcessor,
            ISpecialObjectService specialObjectService,
            IPredictionEvents predictionEvents,
            IAppSettingsHandler appSettingsHandler,
            IGeometryService geometryService,
            ISplPersistencyHandler splPersistencyHandler,
            ISolrozoManager solrozoManager,
            IProbesService probesService,
            ITagsService tagsService) : base(geometryService, tagsService, solrozoManager, splPersistencyHandler, specialObjectService, predictionEvents)
        {
            _specialObjectService = specialObjectService;
            // _defaultModel is the template; GetPropertyModels works on a Clone of it on each call
            // instead of writing values into it directly.
            _defaultModel = assetPropertyMetadataProcessor.GetProperty("Straight");
            _predictionEvents = predictionEvents;
            _appSettingsHandler = appSettingsHandler;
            _geometryService = geometryService;
            _splPersistencyHandler = splPersistencyHandler;
            _solrozoManager = solrozoManager;
            _probesService = probesService;
            _tagsService = tagsService;
        }

        /// <summary>
        /// Only the first entry of args is used as the object id, and the same args list is passed
        /// on to HandlePlaneTypeProperties. The returned dictionary always holds the "Straight"
        /// key; its list is empty when the service returns null for the id, and holds one filled
        /// model otherwise.
        /// </summary>
        public Dictionary<string, List<PropertyModel>> GetPropertyModels(List<string> args, bool isPartial = false)
        {
            Dictionary<string, List<PropertyModel>> propertyModelDictionary = new();
            List<PropertyModel> propertyModelList = new List<PropertyModel>();
            propertyModelDictionary.Add("Straight", propertyModelList);
            // The same flag goes to the service when fetching the DTO and to GetObjectParameters,
            // which adjusts units and bounds to match.
            var unitConversionRequired = _appSettingsHandler.UnitConversionRequired();
            NormalSpecialObjectDTO normalSpecialObject = _specialObjectService.GetNormalSOUsingId(args.FirstOrDefault(), unitConversionRequired);
            if (normalSpecialObject != null)
            {
                // isReadonly is fixed at false on this path, so every helper below takes its
                // editable branch.
                PropertyModel propertyModel = (PropertyModel)_defaultModel.Clone();
                bool isReadonly = false;

                string[] id = normalSpecialObject.PlaneIds.ToArray();
                // planeId is the object's first plane, or an empty string when the object has no
                // planes; the full id array is passed along as well.
                string planeId = normalSpecialObject.PlaneIds.Any() ? id.First() : "";

                HandlePlaneTypeProperties(args, propertyModel, isReadonly, id, planeId);
                GetObjectParameters(propertyModel, normalSpecialObject, isReadonly, unitConversionRequired);
                GetSOName(propertyModel, normalSpecialObject.Name, isReadonly);
                propertyModelList.Add(propertyModel);
            }
            return propertyModelDictionary;
        }

        private void GetSOName(PropertyModel model, string name, bool isReadonly)
        {
            // The editable state is the literal "enabled", while the readonly state comes from the
            // string form of the ControlState enum.
            string controlState = isReadonly ? Convert.ToString(ControlState.Readonly) : "enabled";

            Property editableSOName = model.GetProperty("specialObjectName");
            editableSOName.Value = name;
            editableSOName.ReadOnly = isReadonly;
            editableSOName.PropertyAttributes.State = controlState;
        }

        private void GetObjectParameters(PropertyModel model, NormalSpecialObjectDTO normalSpecialObject, bool isReadonly, bool unitConversionRequired)
        {
            string controlMode = isReadonly ? Convert.ToString(ControlState.Readonly) : "enabled";
            // The four range-finder controls are hidden in Normal SOC mode; in any other mode they
            // take the same state as the other editable fields.
            string rangeFinderMode = _specialObjectService.GetSocMode() == SocMode.Normal ? "hidden" : controlMode;

            Property width = model.GetProperty("width");
            Property specialObjectType = model.GetProperty("specialObjectType");
            Property initAngle = model.GetProperty("initAngle");
            Property initX = model.GetProperty("initX");
            Property initY = model.GetProperty("initY");
            Property initZ = model.GetProperty("initZ");
            Property rangeFinderXProperty = model.GetProperty("rangeFinderX");
            Property rangeFinderZProperty = model.GetProperty("rangeFinderZ");
            Property rangeFinderXNameProperty = model.GetProperty("rangeFinderXName");
            Property rangeFinderZNameProperty = model.GetProperty("rangeFinderZName");

            // Lengths and positions are truncated before display, while initAngle is passed
            // through unchanged. These values are not converted here, since the DTO was fetched
            // with the same unit flag; only units and Min/Max bounds are adjusted below.
            width.Value = normalSpecialObject.Width.TruncateValue();
            specialObjectType.Value = "Straight";
            initAngle.Value = normalSpecialObject.InitAngle;
            initX.Value = normalSpecialObject.InitX.TruncateValue();
            initY.Value = normalSpecialObject.InitY.TruncateValue();
            initZ.Value = normalSpecialObject.InitZ.TruncateValue();
            rangeFinderXProperty.Value = normalSpecialObject.RangeFinderX.TruncateValue();
            rangeFinderZProperty.Value = normalSpecialObject.RangeFinderZ.TruncateValue();

            width.ReadOnly = isReadonly;
            initAngle.ReadOnly = isReadonly;
            initX.ReadOnly = isReadonly;
            initY.ReadOnly = isReadonly;
            initZ.ReadOnly = isReadonly;
            // The object type can never be edited, whatever isReadonly says.
            specialObjectType.ReadOnly = true;

            width.PropertyAttributes.State = controlMode;
            initAngle.PropertyAttributes.State = controlMode;
            initX.PropertyAttributes.State = controlMode;
            initY.PropertyAttributes.State = controlMode;
            initZ.PropertyAttributes.State = controlMode;
            rangeFinderXProperty.PropertyAttributes.State = rangeFinderMode;
            rangeFinderZProperty.PropertyAttributes.State = rangeFinderMode;
            rangeFinderXNameProperty.PropertyAttributes.State = rangeFinderMode;
            rangeFinderZNameProperty.PropertyAttributes.State = rangeFinderMode;
            specialObjectType.PropertyAttributes.State = Convert.ToString(ControlState.Readonly);
            // The Min and Max bounds are converted from meters to feet and truncated alongside the
            // unit label. For example, a Max of 10 becomes about 32.8 before truncation. initAngle
            // keeps its bounds and unit.
            if (unitConversionRequired)
            {
                width.Metadata.Unit = HardcodedConstants.FT_UNIT;
                initX.Metadata.Unit = HardcodedConstants.FT_UNIT;
                initY.Metadata.Unit = HardcodedConstants.FT_UNIT;
                initZ.Metadata.Unit = HardcodedConstants.FT_UNIT;
                rangeFinderXProperty.Metadata.Unit = HardcodedConstants.FT_UNIT;
                rangeFinderZProperty.Metadata.Unit = HardcodedConstants.FT_UNIT;

                width.Min = width.Min.ConvertMetersToFeet().TruncateValue();
                width.Max = width.Max.ConvertMetersToFeet().TruncateValue();
                initX.Min = initX.Min.ConvertMetersToFeet().TruncateValue();
                initX.Max = initX.Max.ConvertMetersToFeet().TruncateValue();
                initY.Min = initY.Min.ConvertMetersToFeet().TruncateValue();
                initY.Max = initY.Max.ConvertMetersToFeet().TruncateValue();
                initZ.Min = initZ.Min.ConvertMetersToFeet().TruncateValue();
                initZ.Max = initZ.Max.ConvertMetersToFeet().TruncateValue();
                rangeFinderXProperty.Min = rangeFinderXProperty.Min.ConvertMetersToFeet().TruncateValue();
                rangeFinderXProperty.Max = rangeFinderXProperty.Max.ConvertMetersToFeet().TruncateValue();
                rangeFinderZProperty.Min = rangeFinderZProperty.Min.ConvertMetersToFeet().TruncateValue();
                rangeFinderZProperty.Max = rangeFinderZProperty.Max.ConvertMetersToFeet().TruncateValue();
            }
        }

        /// <summary>
        /// Public entry point for edits: it packs the ids and properties into a request and hands
        /// it to VenueRequestQueueHandler, with requestId and the private overload as callback. The
        /// edit itself happens when the queue invokes that callback.
        /// </summary>
        public void UpdatePropertyModels(List<string> assetIds, Dictionary<string, string> properties, string requestId)
        {
            PropertyUpdateRequestModel parameters = new PropertyUpdateRequestModel();
            parameters.AssetIds = assetIds;
            parameters.Properties = properties;
            RequestQueueDataForVenue request = new(parameters, requestId, string.Empty);
            // Assigning to Action<object> selects the private UpdatePropertyModels(object)
            // overload rather than this public one.
            Action<object> action = UpdatePropertyModels;
            VenueRequestQueueHandler.ProcessRequest(requestId, request, action);
        }

        private void UpdatePropertyModels(object data)
        {
            // The stopwatch restarts on every call when timers are on, but it is only stopped and
            // logged in the plane-type branch.
            if (AppSettingsHelper.RunTimers)
            {
                _stopwatch.Restart();
            }
            RequestQueueDataForVenue requestData = (RequestQueueDataForVenue)data;
            PropertyUpdateRequestModel parameters = (PropertyUpdateRequestModel)requestData._queueItem;
            // Only the first entry of Properties decides the branch and supplies the key and
            // value; later entries reach only the per-object path.
            KeyValuePair<string, string> property = parameters.Properties.FirstOrDefault();
            var propertyKey = property.Key;
            var propertyValue = property.Value;
            // These keys are plane-level settings, so they are applied in bulk to every plane and
            // image that the service finds inside the selected objects.
            if (propertyKey.Equals(HardcodedConstants.PLANE_TYPE) || propertyKey.Equals("ListeningHeight") || propertyKey.Equals("includeInMapping"))
            {
                List<string> planeIds = _specialObjectService.GetPlanesAndImagesInsideObjects(parameters.AssetIds);
                UpdateBulkPlaneProperty(planeIds, propertyKey, propertyValue);
                HideLoader();
                // A plane-type change also sends a reload message over Solrozo with the object
                // ids, so the front end can refresh their properties.
                if (propertyKey.Contains(HardcodedConstants.PLANE_TYPE))
                {
                    PropertyReloadResponseDTO propertyReloadResponse = new(parameters.AssetIds, "prediction.geometry.planepropertiesupdated", "SUCCESS");
                    _solrozoManager.SendMessageAsync(propertyReloadResponse);
                    if (AppSettingsHelper.RunTimers)
                    {
                        _stopwatch.Stop();
                        PredictionLogger.Information("*** Total time taken in Solrozo for Normal Plane Type update is: " + _stopwatch.Elapsed.TotalMilliseconds);
                    }
                }
                // For several objects the action text gets an empty id and the multi flag; for a
                // single object it gets that object's id.
                string userAction = GetUpdatedUserAction(parameters.AssetIds.Count > 1 ? string.Empty : parameters.AssetIds.FirstOrDefault(), property, parameters.AssetIds.Count > 1);
                _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(userAction));
                // Probes on the affected planes are removed after the bulk update and the change
                // event.
                _probesService.RemoveAllProbesOnPlaneTransaction(planeIds);
            }
            else if (propertyKey.Equals("isSolid"))
            {
                List<string> planeIds = _specialObjectService.GetPlanesAndImagesInsideObjects(parameters.AssetIds);
                // isSolid goes straight to the geometry service's bulk transaction, with no reload
                // message and no probe removal.
                _geometryService.UpdateBulkPlanePropertyTransaction(planeIds, propertyKey, propertyValue);
                HideLoader();
                string userAction = GetUpdatedUserAction(parameters.AssetIds.Count > 1 ? string.Empty : parameters.AssetIds.FirstOrDefault(), property, parameters.AssetIds.Count > 1);
                _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(userAction));
            }
            else
            {
                // Any other key is handled per object, and each call passes the queue item's
                // identifier as its requestId.
                foreach (var assetId in parameters.AssetIds)
                {
                    UpdatePropertyModel(assetId, parameters.Properties, requestData._itemIdentifier);
                }
            }
        }

        /// <summary>
        /// Exceptions are caught and logged here, so in the per-object loop one failing object does
        /// not stop the rest. A first key containing the special-object name constant means a
        /// rename; any other key is passed, together with the whole dictionary, to
        /// HandleTagNameUpdate.
        /// </summary>
        public void UpdatePropertyModel(string assetId, Dictionary<string, string> properties, string requestId)
        {
            try
            {
                KeyValuePair<string, string> property = properties.FirstOrDefault();
                if (property.Key.Contains(HardcodedConstants.SPECIAL_OBJECT_NAME))
                {
                    RenameRequestModel renameRequest = new()
                    {
                        Id = assetId,
                        Name = property.Value,
                    };
                    _specialObjectService.RenameSoc(renameRequest);

                    // The event text is built for the "Straight" type from the new name.
                    string userAction = _specialObjectService.GetUserActionOnPropertyChange("Straight", property.Value);
                    _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(userAction));
                }
                else
                {
                    HandleTagNameUpdate(assetId, properties, property);
                }
            }
            catch (Exception ex)
            {
                // MethodBase.GetCurrentMethod().Name yields "UpdatePropertyModel" here.
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod().Name);
            }
        }
    }
}
