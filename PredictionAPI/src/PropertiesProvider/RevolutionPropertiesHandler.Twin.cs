/*
 * Builds the property-panel model for a single revolution special object and applies property
 * edits to one or more of them. GetPropertyModels clones the "Revolution" metadata template, fills
 * it through the plane-type, object-parameter and name helpers, and returns it under
 * ObjectTypes.Revolution. The public UpdatePropertyModels wraps edits into a queue request, and
 * the queue calls the private overload. That overload sends plane-level keys to bulk plane
 * updates, isSolid to a geometry transaction, and anything else to UpdatePropertyModel for rename
 * or tag handling per object. The IsRevolution flag of the DTO also decides whether
 * perpendicularLength can be edited.
 */
using System.Reflection;
using Infrastructure;
using Infrastructure.Interfaces;
using Newtonsoft.Json.Linq;
using PredictionAPI.PropertiesProvider;
using PredictionAPIHandler.Handlers;
using PredictionDTO.FEResponse;
using PredictionDTO.GeometryDTO;
using PredictionDTO.RequestsDTO;
using PredictionDTO.SpecialObject;
using PropertiesEngine;
using Utilities;
using VenueSynthesisService.Interfaces;
using static Utilities.VenueEnums;

namespace PredictionAPI.PropertiesProvider
{
    public class RevolutionPropertiesHandler : SOPropertiesHandler, IRevolutionPropertiesHandler
    {
        /// <summary>
        /// Loads the "Revolution" template once and stores the services in the fields shared with
        /// the base-class helpers.
        /// </summary>
        public RevolutionPropertiesHandler(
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
            // The template is looked up by the literal "Revolution", while GetPropertyModels keys
            // its result by ObjectTypes.Revolution.
            _defaultModel = assetPropertyMetadataProcessor.GetProperty("Revolution");
            _predictionEvents = predictionEvents;
            _appSettingsHandler = appSettingsHandler;
            _geometryService = geometryService;
            _splPersistencyHandler = splPersistencyHandler;
            _solrozoManager = solrozoManager;
            _probesService = probesService;
            _tagsService = tagsService;
        }

        /// <summary>
        /// Uses only the first entry of args as the revolution id. The dictionary always contains
        /// the ObjectTypes.Revolution key, with an empty list when no DTO is found for that id and
        /// one model otherwise.
        /// </summary>
        public Dictionary<string, List<PropertyModel>> GetPropertyModels(List<string> args, bool isPartial = false)
        {
            Dictionary<string, List<PropertyModel>> propertyModelDictionary = new();
            List<PropertyModel> propertyModelList = new List<PropertyModel>();
            propertyModelDictionary.Add(ObjectTypes.Revolution, propertyModelList);
            var unitConversionRequired = _appSettingsHandler.UnitConversionRequired();
            RevolutionSpecialObjectDTO revolutionSpecialObject = _specialObjectService.GetRevolutionSOUsingRevolutionId(args.FirstOrDefault(), unitConversionRequired);
            if (revolutionSpecialObject != null)
            {
                // Values and states are written into a clone, which leaves _defaultModel as the
                // template for the next call. isReadonly stays false, so the helpers take their
                // editable branches.
                PropertyModel propertyModel = (PropertyModel)_defaultModel.Clone();
                bool isReadonly = false;
                string[] id = revolutionSpecialObject.PlaneIds.ToArray();
                // With no planes, planeId is the empty string; the full array still goes to
                // HandlePlaneTypeProperties.
                string planeId = revolutionSpecialObject.PlaneIds.Any() ? id.First() : "";

                HandlePlaneTypeProperties(args, propertyModel, isReadonly, id, planeId);
                GetObjectParameters(propertyModel, revolutionSpecialObject, isReadonly, unitConversionRequired);
                GetSOName(propertyModel, revolutionSpecialObject.Name, isReadonly);
                propertyModelList.Add(propertyModel);
            }
            return propertyModelDictionary;
        }

        private void GetSOName(PropertyModel model, string name, bool isReadonly)
        {
            // Sets the editable name field; with isReadonly false its state is the literal
            // "enabled".
            string controlState = isReadonly ? Convert.ToString(ControlState.Readonly) : "enabled";

            Property editableSOName = model.GetProperty("specialObjectName");
            editableSOName.Value = name;
            editableSOName.ReadOnly = isReadonly;
            editableSOName.PropertyAttributes.State = controlState;
        }
        private void GetObjectParameters(PropertyModel model, RevolutionSpecialObjectDTO revolutionSpecialObject, bool isReadonly, bool unitConversionRequired)
        {
            // Unlike the name field, the editable state here comes from the string form of
            // ControlState.Enabled.
            string controlMode = isReadonly ? Convert.ToString(ControlState.Readonly) : Convert.ToString(ControlState.Enabled);
            // Range-finder values and their name fields are hidden in Normal SOC mode and
            // otherwise share controlMode.
            string rangeFinderMode = _specialObjectService.GetSocMode() == SocMode.Normal ? "hidden" : controlMode;

            Property discretization = model.GetProperty("discretization");
            Property angle = model.GetProperty("describedAngle");
            Property specialObjectType = model.GetProperty("specialObjectType");
            Property initAngle = model.GetProperty("initAngle");
            Property initX = model.GetProperty("initX");
            Property initY = model.GetProperty("initY");
            Property initZ = model.GetProperty("initZ");
            Property isRevolution = model.GetProperty("isRevolution");
            Property perpendicularLength = model.GetProperty("perpendicularLength");
            Property rangeFinderXProperty = model.GetProperty("rangeFinderX");
            Property rangeFinderZProperty = model.GetProperty("rangeFinderZ");
            Property rangeFinderXNameProperty = model.GetProperty("rangeFinderXName");
            Property rangeFinderZNameProperty = model.GetProperty("rangeFinderZName");

            // discretization, describedAngle and initAngle are passed through unchanged; positions
            // and lengths are truncated first.
            discretization.Value = revolutionSpecialObject.Discretization;
            angle.Value = revolutionSpecialObject.Angle;
            specialObjectType.Value = HardcodedConstants.REVOLUTION;
            initAngle.Value = revolutionSpecialObject.InitAngle;
            initX.Value = revolutionSpecialObject.InitX.TruncateValue();
            initY.Value = revolutionSpecialObject.InitY.TruncateValue();
            initZ.Value = revolutionSpecialObject.InitZ.TruncateValue();
            // IsRevolution is normalised through Convert.ToBoolean, so the control receives the
            // string "True" or "False".
            isRevolution.Value = Convert.ToString(Convert.ToBoolean(revolutionSpecialObject.IsRevolution));
            perpendicularLength.Value = revolutionSpecialObject.PerpendicularLength.TruncateValue();
            rangeFinderXProperty.Value = revolutionSpecialObject.RangeFinderX.TruncateValue();
            rangeFinderZProperty.Value = revolutionSpecialObject.RangeFinderZ.TruncateValue();

            discretization.ReadOnly = isReadonly;
            angle.ReadOnly = isReadonly;
            initAngle.ReadOnly = isReadonly;
            initX.ReadOnly = isReadonly;
            initY.ReadOnly = isReadonly;
            initZ.ReadOnly = isReadonly;
            isRevolution.ReadOnly = isReadonly;
            // perpendicularLength is locked whenever the object is a revolution, even in editable
            // mode. The non-short-circuit | evaluates both sides but gives the same result as ||
            // would.
            perpendicularLength.ReadOnly = Convert.ToBoolean(revolutionSpecialObject.IsRevolution) | isReadonly;
            specialObjectType.ReadOnly = true;

            discretization.PropertyAttributes.State = controlMode;
            angle.PropertyAttributes.State = controlMode;
            initAngle.PropertyAttributes.State = controlMode;
            initX.PropertyAttributes.State = controlMode;
            initY.PropertyAttributes.State = controlMode;
            initZ.PropertyAttributes.State = controlMode;
            // Nested choice: a revolution that is readonly gives "selected-disabled", a
            // non-revolution that is readonly gives "notselected-disabled", and any editable case
            // gives an empty string. With isReadonly false on the GetPropertyModels path, the
            // state is always empty.
            isRevolution.PropertyAttributes.State = Convert.ToBoolean(revolutionSpecialObject.IsRevolution) & isReadonly ? "selected-disabled" : !Convert.ToBoolean(revolutionSpecialObject.IsRevolution) & isReadonly ? "notselected-disabled" : string.Empty;
            // Example: IsRevolution true with isReadonly false gives the Readonly state, matching
            // the ReadOnly flag set above; IsRevolution false with isReadonly false gives
            // "enabled".
            perpendicularLength.PropertyAttributes.State = Convert.ToBoolean(revolutionSpecialObject.IsRevolution) || isReadonly ? Convert.ToString(ControlState.Readonly) : "enabled";
            specialObjectType.PropertyAttributes.State = Convert.ToString(ControlState.Readonly);
            rangeFinderXProperty.PropertyAttributes.State = rangeFinderMode;
            rangeFinderZProperty.PropertyAttributes.State = rangeFinderMode;
            rangeFinderXNameProperty.PropertyAttributes.State = rangeFinderMode;
            rangeFinderZNameProperty.PropertyAttributes.State = rangeFinderMode;

            //If unit conversion is required we need to convert the meter value into feet and then return to the FE
            if (unitConversionRequired)
            {
                // Only length-like fields get the feet unit: perpendicularLength, the init
                // position and the range finders. discretization and the two angles keep their
                // unit and bounds.
                perpendicularLength.Metadata.Unit = HardcodedConstants.FT_UNIT;
                initX.Metadata.Unit = HardcodedConstants.FT_UNIT;
                initY.Metadata.Unit = HardcodedConstants.FT_UNIT;
                initZ.Metadata.Unit = HardcodedConstants.FT_UNIT;
                rangeFinderXProperty.Metadata.Unit = HardcodedConstants.FT_UNIT;
                rangeFinderZProperty.Metadata.Unit = HardcodedConstants.FT_UNIT;

                // Bounds are rescaled together with the unit label; a Max of 5 would become about
                // 16.4 before TruncateValue.
                perpendicularLength.Min = perpendicularLength.Min.ConvertMetersToFeet().TruncateValue();
                perpendicularLength.Max = perpendicularLength.Max.ConvertMetersToFeet().TruncateValue();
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
        /// Errors are logged rather than thrown, so one bad object does not stop the loop in the
        /// private UpdatePropertyModels. A first key containing the special-object name constant
        /// triggers RenameSoc and a venue-changed event; otherwise the base HandleTagNameUpdate
        /// gets the full dictionary.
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

                    // The event text uses the REVOLUTION type constant together with the new name.
                    string userAction = _specialObjectService.GetUserActionOnPropertyChange(HardcodedConstants.REVOLUTION, property.Value);
                    _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(userAction));
                }
                else
                {
                    HandleTagNameUpdate(assetId, properties, property);
                }
            }
            catch (Exception ex)
            {
                // Logs under the name of the running method, UpdatePropertyModel.
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod().Name}");
            }
        }

        /// <summary>
        /// Does not update anything itself. It queues a PropertyUpdateRequestModel under requestId,
        /// with an empty string as the third request argument, and names the private overload as
        /// the callback the queue runs.
        /// </summary>
        public void UpdatePropertyModels(List<string> assetIds, Dictionary<string, string> properties, string requestId)
        {
            PropertyUpdateRequestModel parameters = new PropertyUpdateRequestModel();
            parameters.AssetIds = assetIds;
            parameters.Properties = properties;
            RequestQueueDataForVenue request = new(parameters, requestId, string.Empty);
            // Method-group conversion to Action<object> binds the private object overload.
            Action<object> action = UpdatePropertyModels;
            VenueRequestQueueHandler.ProcessRequest(requestId, request, action);
        }

        private void UpdatePropertyModels(object data)
        {
            // Timing starts for every queued edit when timers are enabled, yet the elapsed time is
            // only logged for plane-type edits.
            if (AppSettingsHelper.RunTimers)
            {
                _stopwatch.Restart();
            }
            RequestQueueDataForVenue requestData = (RequestQueueDataForVenue)data;
            PropertyUpdateRequestModel parameters = (PropertyUpdateRequestModel)requestData._queueItem;
            // The first property entry alone chooses the branch.
            KeyValuePair<string, string> property = parameters.Properties.FirstOrDefault();
            var propertyKey = property.Key;
            var propertyValue = property.Value;
            // Plane-level keys apply to every plane and image inside the selected revolution
            // objects, not to the objects themselves.
            if (propertyKey.Equals(HardcodedConstants.PLANE_TYPE) || propertyKey.Equals("ListeningHeight") || propertyKey.Equals("includeInMapping"))
            {
                List<string> planeIds = _specialObjectService.GetPlanesAndImagesInsideObjects(parameters.AssetIds);
                UpdateBulkPlaneProperty(planeIds, propertyKey, propertyValue);
                HideLoader();
                // Only a plane-type edit sends the Solrozo reload message; the other plane-level
                // keys skip both it and the timer log.
                if (propertyKey.Contains(HardcodedConstants.PLANE_TYPE))
                {
                    PropertyReloadResponseDTO propertyReloadResponse = new(parameters.AssetIds, "prediction.geometry.planepropertiesupdated", "SUCCESS");
                    _solrozoManager.SendMessageAsync(propertyReloadResponse);
                    if (AppSettingsHelper.RunTimers)
                    {
                        _stopwatch.Stop();
                        PredictionLogger.Information("*** Total time taken in Solrozo for Revoltion Plane Type update is: " + _stopwatch.Elapsed.TotalMilliseconds);
                    }
                }
                // Multiple objects give an empty id plus the multi flag; a single object gives its
                // own id.
                string userAction = GetUpdatedUserAction(parameters.AssetIds.Count > 1 ? string.Empty : parameters.AssetIds.FirstOrDefault(), property, parameters.AssetIds.Count > 1);
                _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(userAction));
                // Probes on those planes are cleared last, after the event has fired.
                _probesService.RemoveAllProbesOnPlaneTransaction(planeIds);
            }
            else if (propertyKey.Equals("isSolid"))
            {
                List<string> planeIds = _specialObjectService.GetPlanesAndImagesInsideObjects(parameters.AssetIds);
                // isSolid uses the geometry service's bulk transaction directly and neither
                // reloads nor removes probes.
                _geometryService.UpdateBulkPlanePropertyTransaction(planeIds, propertyKey, propertyValue);
                HideLoader();
                string userAction = GetUpdatedUserAction(parameters.AssetIds.Count > 1 ? string.Empty : parameters.AssetIds.FirstOrDefault(), property, parameters.AssetIds.Count > 1);
                _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(userAction));
            }
            else
            {
                // Remaining keys are applied object by object, each call using the queue item's
                // identifier as requestId.
                foreach (var assetId in parameters.AssetIds)
                {
                    UpdatePropertyModel(assetId, parameters.Properties, requestData._itemIdentifier);
                }
            }
        }
    }
}
