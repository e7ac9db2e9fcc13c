/*
 * Builds the editable property panel for a revolution special object and applies edits made to one
 * or more such objects. GetPropertyModels fetches the object by the first id in args, fills the
 * Clone of the "Revolution" template read in the constructor, and returns it under the
 * "Revolution" key. Besides position and range-finder fields, it sets discretization, the
 * described angle, the isRevolution flag and a perpendicular length that locks while the flag is
 * set. UpdatePropertyModels queues each edit through VenueRequestQueueHandler; the private
 * callback routes plane-level keys to bulk plane updates and all other keys to UpdatePropertyModel
 * for each asset.
 */
using System.Reflection;
using Infrastructure;
using Infrastructure.Interfaces;
using PredictionAPIHandler.Handlers;
using PredictionDTO.FEResponse;
using PredictionDTO.RequestsDTO;
using PredictionDTO.SpecialObject;
using PropertiesEngine;
using Utilities;
using VenueSynthesisService.Interfaces;
using static Utilities.VenueEnums;

namespace PredictionAPI.PropertiesProvider;

/// <summary>
/// Everything type-specific is keyed by the literal "Revolution": the template, the dictionary key,
/// the type value and the rename user action.
/// </summary>
public class RevolutionPropertiesHandler : SOPropertiesHandler,IRevolutionPropertiesHandler
{
    #region Constructor
    public RevolutionPropertiesHandler(IAssetPropertyMetadataProcessor assetPropertyMetadataProcessor, ISpecialObjectService specialObjectService, IPredictionEvents predictionEvents, IAppSettingsHandler appSettingsHandler, IGeometryService geometryService, ISplPersistencyHandler splPersistencyHandler, ISolrozoManager solrozoManager, IProbesService probesService, ITagsService tagsService) : base(geometryService, tagsService, solrozoManager, splPersistencyHandler, specialObjectService, predictionEvents)
    {
        _specialObjectService = specialObjectService;
        // Read once per handler; GetPropertyModels fills its Clone result, so this instance is not
        // the one each call edits.
        _defaultModel = assetPropertyMetadataProcessor.GetProperty("Revolution");
        _predictionEvents = predictionEvents;
        _appSettingsHandler = appSettingsHandler;
        _geometryService = geometryService;
        _splPersistencyHandler = splPersistencyHandler;
        _solrozoManager = solrozoManager;
        _probesService = probesService;
        _tagsService = tagsService;
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Gets the property models.
    /// </summary>
    /// <param name="args">The arguments.</param>
    /// <param name="isPartial"></param>
    /// <returns></returns>
    public Dictionary<string, List<PropertyModel>> GetPropertyModels(List<string> args, bool isPartial = false)
    {
        // The result always has exactly one key, "Revolution"; when no object is found its list is
        // simply empty.
        Dictionary<string, List<PropertyModel>> properties = new();
        List<PropertyModel> models = [];
        properties.Add("Revolution", models);

        bool unitConversionRequired = _appSettingsHandler.UnitConversionRequired();

        // Only the first id in args is used; the unit flag is passed here and again to
        // GetObjectParameters, which adjusts only the template bounds and labels.
        RevolutionSpecialObjectDTO revolutionSpecialObject = _specialObjectService.GetRevolutionSOUsingRevolutionId(args.FirstOrDefault()!, unitConversionRequired)!;
        if (revolutionSpecialObject is not null)
        {
            PropertyModel model = (PropertyModel)_defaultModel.Clone();

            // Fixed to false, so every state below takes its enabled branch, and
            // isRevolution.State ends up as string.Empty.
            bool isReadonly = false;
            var planeIds = revolutionSpecialObject.PlaneIds.ToArray();
            // Empty string when the object has no planes, otherwise its first plane id; the Any
            // check avoids indexing an empty array.
            string xPosPlane = !revolutionSpecialObject.PlaneIds.Any() ? "" : planeIds[0];
            HandlePlaneTypeProperties(args, model, isReadonly, planeIds, xPosPlane);

            GetObjectParameters(model, revolutionSpecialObject, isReadonly, unitConversionRequired);
            GetSOName(model, revolutionSpecialObject.Name, isReadonly);
            models.Add(model);
        }

        return properties;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// This SOC name will be considered as SOC type
    /// </summary>
    /// <param name="model"></param>
    /// <param name="name"></param>
    /// <param name="isReadonly"></param>
    private void GetSOName(PropertyModel model, string name, bool isReadonly)
    {
        // Enabled is the literal "enabled", while disabled is the ControlState member name from
        // Convert.ToString.
        string socState = isReadonly ? Convert.ToString(ControlState.Disabled)! : "enabled";
        var property = model.GetProperty("specialObjectName");
        property.Value = name;
        property.ReadOnly = isReadonly;
        property.State = socState;
    }

    /// <summary>
    /// Gets the object parameters.
    /// </summary>
    /// <param name="revolutionSpecialObject">The model.</param>
    /// <param name="unitConversionRequired"></param>
    /// <returns></returns>
    private void GetObjectParameters(PropertyModel model,
        RevolutionSpecialObjectDTO revolutionSpecialObject, bool isReadonly, bool unitConversionRequired)
    {
        // Both branches use the ControlState member name as is, so the enabled value keeps the
        // enum's casing, unlike the lowercase "enabled" used for perpendicularLength and the name.
        string state = isReadonly ? Convert.ToString(ControlState.Disabled)! : Convert.ToString(ControlState.Enabled)!;

        // Depth_Height mode hides the four range-finder entries; in other modes they share the
        // general state.
        string value = _specialObjectService.GetSocMode() == SocMode.Depth_Height ? "hidden" : state;

        var discretization = model.GetProperty("discretization");
        var angle = model.GetProperty("describedAngle");
        var soType = model.GetProperty("specialObjectType");
        var initAngle = model.GetProperty("initAngle");
        var initX = model.GetProperty("initX");
        var initY = model.GetProperty("initY");
        var initZ = model.GetProperty("initZ");
        var isRevolution = model.GetProperty("isRevolution");
        var perpendicular = model.GetProperty("perpendicularLength");
        var rangeFinderX = model.GetProperty("rangeFinderX");
        var rangeFinderZ = model.GetProperty("rangeFinderZ");
        var rangeFinderXName = model.GetProperty("rangeFinderXName");
        var rangeFinderZName = model.GetProperty("rangeFinderZName");

        // Discretization and the described angle are copied untouched: no truncation here and no
        // feet conversion below.
        discretization.Value = revolutionSpecialObject.Discretization;
        angle.Value = revolutionSpecialObject.Angle;
        soType.Value = "Revolution";
        initAngle.Value = revolutionSpecialObject.InitAngle;
        initX.Value = revolutionSpecialObject.InitX.TruncateValue();
        initY.Value = revolutionSpecialObject.InitY.TruncateValue();
        initZ.Value = revolutionSpecialObject.InitZ.TruncateValue();
        // Stored as "True" or "False", since Convert.ToString on a bool gives the capitalised
        // name.
        isRevolution.Value = Convert.ToString(Convert.ToBoolean(revolutionSpecialObject.IsRevolution));
        perpendicular.Value = revolutionSpecialObject.PerpendicularLength.TruncateValue();
        rangeFinderX.Value = revolutionSpecialObject.RangeFinderX.TruncateValue();
        rangeFinderZ.Value = revolutionSpecialObject.RangeFinderZ.TruncateValue();

        discretization.ReadOnly = isReadonly;
        angle.ReadOnly = isReadonly;
        initAngle.ReadOnly = isReadonly;
        initX.ReadOnly = isReadonly;
        initY.ReadOnly = isReadonly;
        initZ.ReadOnly = isReadonly;
        isRevolution.ReadOnly = isReadonly;
        // Perpendicular length is locked whenever the object is a revolution, even when isReadonly
        // is false; e.g. IsRevolution true with isReadonly false gives ReadOnly true.
        perpendicular.ReadOnly = Convert.ToBoolean(revolutionSpecialObject.IsRevolution) || isReadonly;
        soType.ReadOnly = true;

        discretization.State = state;
        angle.State = state;
        initAngle.State = state;
        initX.State = state;
        initY.State = state;
        initZ.State = state;

        // Only a read-only panel gets a special value: "selected-disabled" when the flag is set,
        // "notselected-disabled" when it is not; otherwise the state is empty.
        isRevolution.State = (Convert.ToBoolean(revolutionSpecialObject.IsRevolution) && isReadonly) == true ?
            "selected-disabled" : ((!Convert.ToBoolean(revolutionSpecialObject.IsRevolution) && isReadonly) == true) ?
            "notselected-disabled" : string.Empty;

        // Mirrors the ReadOnly rule above: the disabled member name when locked, else "enabled";
        // e.g. IsRevolution true gives the disabled state.
        perpendicular.State = Convert.ToBoolean(revolutionSpecialObject.IsRevolution) || isReadonly ? Convert.ToString(ControlState.Disabled)! : "enabled";
        soType.State = Convert.ToString(ControlState.Disabled)!;

        rangeFinderX.State = value;
        rangeFinderZ.State = value;
        rangeFinderXName.State = value;
        rangeFinderZName.State = value;

        // Perpendicular length takes the place that width has for straight objects; e.g. a
        // template Max of 10 m becomes about 32.8 ft before truncation, while the DTO values and
        // both angles stay as read.
        if (unitConversionRequired)
        {
            perpendicular.Metadata.Unit = "ft";
            initX.Metadata.Unit = "ft";
            initY.Metadata.Unit = "ft";
            initZ.Metadata.Unit = "ft";
            rangeFinderX.Metadata.Unit = "ft";
            rangeFinderZ.Metadata.Unit = "ft";

            perpendicular.Min = perpendicular.Min.ConvertMetersToFeet().TruncateValue();
            perpendicular.Max = perpendicular.Max.ConvertMetersToFeet().TruncateValue();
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
    /// Updates the property models.
    /// </summary>
    /// <param name="assetId">The asset id.</param>
    /// <param name="properties"></param>
    /// <param name="requestId"></param>
    public void UpdatePropertyModel(string assetId, Dictionary<string, string> properties, string requestId)
    {
        try
        {
            // Only the first entry is examined; the rest of the dictionary reaches
            // HandleTagNameUpdate but plays no part in choosing the path.
            var property = properties.FirstOrDefault();

            // Substring match, so any key containing specialObjectName triggers a rename.
            if (property.Key.Contains("specialObjectName"))
            {
                RenameRequestModel request = new() { Id = assetId, Name = property.Value };
                _specialObjectService.RenameSoc(request);
                // The user action text is built for the "Revolution" type together with the new
                // name.
                string userAction = _specialObjectService.GetUserActionOnPropertyChange("Revolution", property.Value);
                _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(userAction));
            }
            else
            {
                HandleTagNameUpdate(assetId, properties, property);
            }
        }
        catch (Exception ex)
        {
            // Errors are logged with this method's name and swallowed, so the per-asset loop goes
            // on to the next asset.
            PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
        }
    }
    #endregion
    /// <summary>
    /// Updates the property models.
    /// </summary>
    /// <param name="assetIds"></param>
    /// <param name="properties"></param>
    /// <param name="requestId"></param>
    public void UpdatePropertyModels(List<string> assetIds, Dictionary<string, string> properties, string requestId)
    {
        // Wraps the edit in a queue item keyed by requestId. The Action<object> target makes the
        // method group resolve to the private object overload below, which receives this same
        // item.
        PropertyUpdateRequestModel model = new()
        {
            AssetIds = assetIds,
            Properties = properties
        };
        RequestQueueDataForVenue queuedata = new(model, requestId);
        Action<object> process_func_delegate = UpdatePropertyModels;
        VenueRequestQueueHandler.ProcessRequest(requestId, queuedata, process_func_delegate, string.Empty);
    }
    private void UpdatePropertyModels(object data)
    {
        // Restarted on every call but stopped and logged only on the planeType path.
        if (AppSettingsHelper.RunTimers)
        {
            _stopwatch.Restart();
        }
        var queueData = (RequestQueueDataForVenue)data;
        var queueItem = (PropertyUpdateRequestModel)queueData._queueItem;
        // The first entry picks the path; the dictionary needs at least one entry, because an
        // empty one gives a default pair with a null Key.
        var firstProperty = queueItem.Properties.FirstOrDefault();
        var key = firstProperty.Key;
        var value = firstProperty.Value;

        // Exact, case-sensitive keys applied to the planes and images inside the selected objects
        // rather than to the objects.
        if (key.Equals("planeType") || key.Equals("ListeningHeight") ||
            key.Equals("includeInMapping"))
        {

            List<string> planeids = _specialObjectService.GetPlanesAndImagesInsideObjects(queueItem.AssetIds);

            UpdateBulkPlaneProperty(planeids, key, value);
            HideLoader();

            // Only planeType sends the Solrozo reload message for the asset ids and logs the
            // elapsed time.
            if (key.Contains("planeType"))
            {
                PropertyReloadResponseDTO propertyReloadResponseDTO = new(queueItem.AssetIds, "prediction.geometry.planepropertiesupdated", "SUCCESS");
                _solrozoManager.SendMessageAsync(propertyReloadResponseDTO);

                if (AppSettingsHelper.RunTimers)
                {
                    _stopwatch.Stop();
                    PredictionLogger.Information("*** Total time taken in Solrozo for Revoltion Plane Type update is: " + _stopwatch.Elapsed.TotalMilliseconds.ToString());
                }
            }
            // More than one asset gives an empty id and the multi flag set; e.g. 2 assets give
            // ("", pair, true), while 1 asset gives (that id, pair, false).
            var userAction = GetUpdatedUserAction((queueItem.AssetIds.Count > 1) ? string.Empty : queueItem.AssetIds.FirstOrDefault()!, firstProperty, (queueItem.AssetIds.Count > 1));
            _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(userAction));
            // Probes on the updated planes are cleared after the event fires, for all three keys.
            _probesService.RemoveAllProbesOnPlaneTransaction(planeids);

        }
        else if (key.Equals("isSolid"))
        {
            // isSolid uses the geometry service's bulk transaction directly, with no Solrozo
            // message and no probe removal.
            List<string> planeids = _specialObjectService.GetPlanesAndImagesInsideObjects(queueItem.AssetIds);
            _geometryService.UpdateBulkPlanePropertyTransaction(planeids, key, value);
            HideLoader();
            var userAction = GetUpdatedUserAction((queueItem.AssetIds.Count > 1) ? string.Empty : queueItem.AssetIds.FirstOrDefault()!, firstProperty, (queueItem.AssetIds.Count > 1));
            _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(userAction));
        }
        else
        {
            // Each asset is handled on its own with the full dictionary and the queued request
            // identifier.
            foreach (var asset in queueItem.AssetIds)
                UpdatePropertyModel(asset, queueItem.Properties, queueData._itemIdentifier);
        }
    }
}
