/*
 * Builds the editable property panel for a straight special object and applies edits made to one
 * or more such objects. GetPropertyModels fetches the object by the first id in args, fills the
 * Clone of the "Straight" template read in the constructor, and returns it under the "Straight"
 * key. UpdatePropertyModels hands each edit to VenueRequestQueueHandler with the private object
 * overload as callback. That callback picks a path from the first property key: plane-level keys
 * are applied in bulk to the planes inside the objects and fire a venue-changed event, and other
 * keys go to UpdatePropertyModel for each asset.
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
/// Handles the "Straight" type only: the template, the dictionary key, the type value and the
/// rename user action all use that literal.
/// </summary>
public class NormalPropertiesHandler : SOPropertiesHandler, INormalPropertiesHandler
{
    #region Constructor
    public NormalPropertiesHandler(IAssetPropertyMetadataProcessor assetPropertyMetadataProcessor, ISpecialObjectService specialObjectService, IPredictionEvents predictionEvents, IAppSettingsHandler appSettingsHandler, IGeometryService geometryService, ISplPersistencyHandler splPersistencyHandler, ISolrozoManager solrozoManager, IProbesService probesService, ITagsService tagsService):base(geometryService,tagsService,solrozoManager,splPersistencyHandler,specialObjectService,predictionEvents)
    {
        _specialObjectService = specialObjectService;
        // The template is fetched once per handler; GetPropertyModels fills its Clone result
        // rather than this instance, which every call reuses.
        _defaultModel = assetPropertyMetadataProcessor.GetProperty("Straight");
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
        // The result always holds exactly one key, "Straight"; its list stays empty when the
        // object is not found, so callers get an empty list rather than a missing key.
        Dictionary<string, List<PropertyModel>> properties = new();
        List<PropertyModel> models = [];
        properties.Add("Straight", models);

        bool unitConversionRequired = _appSettingsHandler.UnitConversionRequired();

        // Only the first id in args is used. The same unit flag goes to the service here and to
        // GetObjectParameters, which converts only the template bounds and unit labels, not the
        // values read from this DTO.
        NormalSpecialObjectDTO normalSpecialObject = _specialObjectService.GetNormalSOUsingId(args.FirstOrDefault()!, unitConversionRequired)!;
        if (normalSpecialObject is not null)
        {
            PropertyModel model = (PropertyModel)_defaultModel.Clone();
            // Fixed to false, so every state computed from it below takes its enabled branch and
            // the type is the only entry marked read-only.
            bool isReadonly = false;
            var planeIds = normalSpecialObject.PlaneIds.ToArray();
            // The first plane id, or an empty string when the object has no planes; the Any check
            // keeps planeIds[0] from being read on an empty array.
            string xPosPlane = !normalSpecialObject.PlaneIds.Any() ? "" : planeIds[0];
            HandlePlaneTypeProperties(args, model, isReadonly, planeIds, xPosPlane);

            GetObjectParameters(model, normalSpecialObject, isReadonly, unitConversionRequired);
            GetSOName(model, normalSpecialObject.Name, isReadonly);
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
        // Enabled uses the literal "enabled", while disabled uses the ControlState member name
        // produced by Convert.ToString.
        string socState = isReadonly ? Convert.ToString(ControlState.Disabled)! : "enabled";
        var property = model.GetProperty("specialObjectName");
        property.Value = name;
        property.ReadOnly = isReadonly;
        property.State = socState;
    }

    /// <summary>
    /// Gets the object parameters.
    /// </summary>
    /// <param name="normalSpecialObject">The model.</param>
    /// <param name="unitConversionRequired"></param>
    /// <returns></returns>
    private void GetObjectParameters(PropertyModel model,
        NormalSpecialObjectDTO normalSpecialObject, bool isReadonly, bool unitConversionRequired)
    {
        
        // Disabled is the ControlState member name; enabled is the member name lowercased through
        // nameof, giving "enabled".
        string tagState = isReadonly ? Convert.ToString(ControlState.Disabled)! : nameof(ControlState.Enabled).ToLower();

        // In Depth_Height mode the four range-finder entries get "hidden" instead of the tag
        // state; in any other mode they share the tag state.
        string value = _specialObjectService.GetSocMode() == SocMode.Depth_Height ? "hidden" : tagState;
        
        var width = model.GetProperty("width");
        var soType = model.GetProperty("specialObjectType");
        var initAngle = model.GetProperty("initAngle");
        var initX = model.GetProperty("initX");
        var initY = model.GetProperty("initY");
        var initZ = model.GetProperty("initZ");
        var rangeFinderX = model.GetProperty("rangeFinderX");
        var rangeFinderZ = model.GetProperty("rangeFinderZ");
        var rangeFinderXName = model.GetProperty("rangeFinderXName");
        var rangeFinderZName = model.GetProperty("rangeFinderZName");

        // Lengths pass through TruncateValue; initAngle is copied as is and is neither truncated
        // nor converted to feet later.
        width.Value = normalSpecialObject.Width.TruncateValue();
        soType.Value = "Straight";
        initAngle.Value = normalSpecialObject.InitAngle;
        initX.Value = normalSpecialObject.InitX.TruncateValue();
        initY.Value = normalSpecialObject.InitY.TruncateValue();
        initZ.Value = normalSpecialObject.InitZ.TruncateValue();
        rangeFinderX.Value = normalSpecialObject.RangeFinderX.TruncateValue();
        rangeFinderZ.Value = normalSpecialObject.RangeFinderZ.TruncateValue();

        // The range-finder entries get no ReadOnly assignment here, so they keep whatever the
        // template holds.
        width.ReadOnly = isReadonly;
        initAngle.ReadOnly = isReadonly;
        initX.ReadOnly = isReadonly;
        initY.ReadOnly = isReadonly;
        initZ.ReadOnly = isReadonly;
        // The type is read-only and disabled whatever isReadonly is.
        soType.ReadOnly = true;

        width.State = tagState;
        initAngle.State = tagState;
        initX.State = tagState;
        initY.State = tagState;
        initZ.State = tagState;
        rangeFinderX.State = value;
        rangeFinderZ.State = value;
        rangeFinderXName.State = value;
        rangeFinderZName.State = value;
        soType.State = Convert.ToString(ControlState.Disabled)!;

        // Only the template's Min and Max are converted from metres to feet and truncated, and the
        // unit label changes to "ft"; e.g. a Max of 10 becomes about 32.8 before truncation.
        // initAngle keeps its unit.
        if (unitConversionRequired)
        {
            width.Metadata.Unit = "ft";
            initX.Metadata.Unit = "ft";
            initY.Metadata.Unit = "ft";
            initZ.Metadata.Unit = "ft";
            rangeFinderX.Metadata.Unit = "ft";
            rangeFinderZ.Metadata.Unit = "ft";

            width.Min = width.Min.ConvertMetersToFeet().TruncateValue();
            width.Max = width.Max.ConvertMetersToFeet().TruncateValue();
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
    /// <param name="assetIds"></param>
    /// <param name="properties"></param>
    /// <param name="requestId"></param>
    public void UpdatePropertyModels(List<string> assetIds, Dictionary<string, string> properties, string requestId)
    {
        // Wraps the edit in a queue item keyed by requestId. Because the target is Action<object>,
        // the method group resolves to the private object overload, which later receives this same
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
        // _stopwatch is restarted here but stopped and logged only on the planeType path; the
        // other paths leave it running until the next restart.
        if (AppSettingsHelper.RunTimers)
        {
            _stopwatch.Restart();
        }

        var queueData = (RequestQueueDataForVenue)data;
        var queueItem = (PropertyUpdateRequestModel)queueData._queueItem;
        // Only the first entry decides the path. The bulk paths ignore any further entries, while
        // the per-asset path passes the whole dictionary on. The dictionary needs at least one
        // entry, because an empty one yields a default pair whose Key is null.
        var firstProperty = queueItem.Properties.FirstOrDefault();
        var key = firstProperty.Key;
        var value = firstProperty.Value;

        // Exact, case-sensitive matches; these keys are applied to the planes and images inside
        // the selected objects rather than to the objects themselves.
        if (key.Equals("planeType") || key.Equals("ListeningHeight") ||
            key.Equals("includeInMapping"))
        {
            List<string> planeids = _specialObjectService.GetPlanesAndImagesInsideObjects(queueItem.AssetIds);
            UpdateBulkPlaneProperty(planeids, key, value);
            HideLoader();

            // Only planeType sends the reload message to Solrozo and ends the timer;
            // ListeningHeight and includeInMapping skip both.
            if (key.Contains("planeType"))
            {
                PropertyReloadResponseDTO propertyReloadResponseDTO = new(queueItem.AssetIds, "prediction.geometry.planepropertiesupdated", "SUCCESS");
                _solrozoManager.SendMessageAsync(propertyReloadResponseDTO);

                if (AppSettingsHelper.RunTimers)
                {
                    _stopwatch.Stop();
                    PredictionLogger.Information("*** Total time taken in Solrozo for Normal Plane Type update is: " + _stopwatch.Elapsed.TotalMilliseconds.ToString());
                }
            }
            // With several assets the action gets an empty id and the multi flag set; e.g. 3
            // assets give ("", pair, true), while 1 asset gives (that id, pair, false).
            var userAction = GetUpdatedUserAction((queueItem.AssetIds.Count > 1) ? string.Empty : queueItem.AssetIds.FirstOrDefault()!, firstProperty, (queueItem.AssetIds.Count > 1));
            _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(userAction));
            // Probes on the affected planes are removed after the event fires, for all three keys.
            _probesService.RemoveAllProbesOnPlaneTransaction(planeids);

        }
        else if (key.Equals("isSolid"))
        {
            // isSolid goes straight to the geometry service's transaction instead of
            // UpdateBulkPlaneProperty, sends no Solrozo message and removes no probes.
            List<string> planeids = _specialObjectService.GetPlanesAndImagesInsideObjects(queueItem.AssetIds);
            _geometryService.UpdateBulkPlanePropertyTransaction(planeids, key, value);
            HideLoader();
            var userAction = GetUpdatedUserAction((queueItem.AssetIds.Count > 1) ? string.Empty : queueItem.AssetIds.FirstOrDefault()!, firstProperty, (queueItem.AssetIds.Count > 1));
            _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(userAction));
        }
        else
        {
            // Each asset is updated separately with the full dictionary; UpdatePropertyModel
            // catches its own exceptions, so one failing asset does not stop the rest.
            foreach (var asset in queueItem.AssetIds)
                UpdatePropertyModel(asset, queueItem.Properties, queueData._itemIdentifier);
        }
    }

    public void UpdatePropertyModel(string assetId, Dictionary<string, string> properties, string requestId)
    {
        try
        {
            var property = properties.FirstOrDefault();

            // Substring match, so any key containing specialObjectName renames the object; only
            // the first entry is examined.
            if (property.Key.Contains("specialObjectName"))
            {
                RenameRequestModel request = new() { Id = assetId, Name = property.Value };
                _specialObjectService.RenameSoc(request);
                // The user action text is built for the "Straight" type together with the new
                // name.
                string userAction = _specialObjectService.GetUserActionOnPropertyChange("Straight", property.Value);
                _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(userAction));

            }
            else
            {
                // All other keys go to HandleTagNameUpdate with both the whole dictionary and its
                // first entry.
                HandleTagNameUpdate(assetId, properties, property);
            }
        }
        catch (Exception ex)
        {
            // Errors are logged with this method's name and swallowed, so callers get no sign of
            // failure.
            PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
        }
    }
    #endregion
}
