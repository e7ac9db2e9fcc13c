/*
 * Queues create, update and delete requests for special geometry, and sends the front end the 3D
 * asset description of its head model. Each public async method runs on the thread pool and wraps
 * its input in RequestQueueDataForVenue under a new GUID. It then hands VenueRequestQueueHandler a
 * private overload of the same name, which casts the queued item back to the type the public
 * method stored and runs the service transaction. After a transaction the handler fires a
 * venue-changed user action, and create also sends the new geometry to the front end and reports
 * its id for hide and solo state. The file also defines plain request data holders.
 */
using System.Reflection;
using Infrastructure;
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.FEResponse;
using PredictionDTO.GCFThreeJS;
using Utilities;
using VenueSynthesisService.Interfaces;

namespace PredictionAPIHandler.Handlers;

public class SpecialGeometryHandler : ISpecialGeometryHandler
{
    const string _spatHeadObj = "Spat_Head";
    private readonly ISpecialGeometryService _spatService;
    private readonly ISolrozoManager _solrozoManager;
    private readonly IPredictionEvents _predictionEvents;
    public SpecialGeometryHandler(
        ISpecialGeometryService spatService,
        ISolrozoManager solrozoManager,
        IPredictionEvents predictionEvents)
    {
        _spatService = spatService;
        _solrozoManager = solrozoManager;
        _predictionEvents = predictionEvents;
    }

    /// <summary>
    /// Being async void, this gives the caller no task to await and no way to see failures;
    /// exceptions inside the lambda are caught and logged.
    /// </summary>
    public async void CreateSpecialGeometry(string modelName)
    {
        await Task.Run(() =>
        {
            try
            {
                var requestId = Guid.NewGuid().ToString();
                var venueRequestData = new RequestQueueDataForVenue(modelName, requestId, string.Empty);

                VenueRequestQueueHandler.ProcessRequest(requestId, venueRequestData, CreateSpecialGeometry);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        });
    }
    /// <summary>
    /// Queue callback for creation; the queued item must be the model name string stored by the
    /// public overload. The front end receives the created geometry first, then its id is reported
    /// for hide and solo state, and the venue change fires last under the action name Create SPAT.
    /// </summary>
    private void CreateSpecialGeometry(object data)
    {
        try
        {
            var rqData = (RequestQueueDataForVenue)data;
            string str = (string)rqData._queueItem;
            var res = _spatService.CreateSpecialGeometryTrasaction(str);

            var response = new SpecialGeometryResponseDto(res, "prediction.geometry.specialGeometryresponse", "SUCCESS", "");
            _solrozoManager.SendMessageAsync(response);
            _predictionEvents.FireTagsHideAndSoloStateChanged(this, new TagsObjectsHideStateEventArgs() { GeometryIds = new List<string>() { res.SpecialGeometry.Id } });
            CaptureVenueSnapshot("Create SPAT");
        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
        }
    }
    public async void UpdateSpecialGeometry(string body)
    {
        await Task.Run(() =>
        {
            try
            {
                // Deserializing before queuing means malformed JSON is logged and nothing is
                // queued.
                var requiredJson = JsonConvert.DeserializeObject<SpecialGeometry>(body);
                var requestId = Guid.NewGuid().ToString();
                var venueRequestData = new RequestQueueDataForVenue(requiredJson, requestId, string.Empty);

                VenueRequestQueueHandler.ProcessRequest(requestId, venueRequestData, UpdateSpecialGeometry);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        });
    }
    private void UpdateSpecialGeometry(object data)
    {
        try
        {
            var rqData = (RequestQueueDataForVenue)data;
            var sg = (SpecialGeometry)rqData._queueItem;
            // A body of JSON null deserializes to null, so no update runs and no venue change
            // fires.
            if (sg != null)
            {
                _spatService.UpdateSpecialGeometryTrasaction(sg);
                CaptureVenueSnapshot("Update Special Geometry");
            }
        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
        }
    }

    public async void DeleteSpecialGeometry(string specialGeometryId)
    {
        await Task.Run(() =>
        {
            try
            {
                var requestId = Guid.NewGuid().ToString();
                var venueRequestData = new RequestQueueDataForVenue(specialGeometryId, requestId, string.Empty);

                VenueRequestQueueHandler.ProcessRequest(requestId, venueRequestData, DeleteSpecialGeometry);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        });
    }
    /// <summary>
    /// Queue callback for deletion; the queued item is the id string stored by the public overload.
    /// </summary>
    private void DeleteSpecialGeometry(object data)
    {
        try
        {
            var rqData = (RequestQueueDataForVenue)data;
            string sgId = (string)rqData._queueItem;
            _spatService.DeleteSpecialGeometryTrasaction(sgId);
            CaptureVenueSnapshot("Delete Special Geometry");
        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
        }
    }

    /// <summary>
    /// Every completed transaction reports itself through the venue-changed event under the given
    /// action name.
    /// </summary>
    private void CaptureVenueSnapshot(string userActionName)
    {
        _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(userActionName));
    }
    /// <summary>
    /// Sends a list with a single entry, the Spat_Head description, under the series visualization
    /// files method.
    /// </summary>
    public void SendSpecialGeometryVisualizationFiles()
    {
        var seriesVisualizationFiles = new List<VisualizationFilesDto>();
        var obj = GetSpatHeadVisualizationFile();
        seriesVisualizationFiles.Add(obj);
        var venueData = new VisualizationFilesResponseDTO(seriesVisualizationFiles, "prediction.geometry.seriesvisualizationfiles", "SUCCESS", "");
        _solrozoManager.SendMessageAsync(venueData);
    }
    /// <summary>
    /// The object and material files share assets/3d/ and the textures sit in its textures
    /// subfolder; Spat_Head serves as the entry id, the dictionary key and the material file name.
    /// </summary>
    private VisualizationFilesDto GetSpatHeadVisualizationFile()
    {
        var obj = new VisualizationFilesDto();
        obj.ObjectFilePath = obj.MaterialFilePath = "assets/3d/";
        obj.ID = _spatHeadObj;

        obj.VisualizationFiles.Add(_spatHeadObj, new VisualizationFiles()
        {
            MaterialFileName = _spatHeadObj,
            TextureFilesPath = "assets/3d/textures/"

        }
            );
        return obj;
    }
}

/// <summary>
/// Holds an event name, a ThreeJs payload and action details; IsTransformWholeVenue is false unless
/// the constructor is given true.
/// </summary>
public class RequestData
{
    public string EventName { get; set; }
    public ThreeJs ThreeJs { get; set; }
    public string ActionName { get; set; }
    public string ActionModel { get; set; }
    public bool IsTransformWholeVenue { get; set; }

    public RequestData(string eventName, ThreeJs threeJs, string actionName,
        string actionModel, bool isTransformWholeVenue = false)
    {
        EventName = eventName;
        ThreeJs = threeJs;
        ActionName = actionName;
        ActionModel = actionModel;
        IsTransformWholeVenue = isTransformWholeVenue;
    }
}

/// <summary>
/// Queue payload whose _queueItem is untyped, so each consumer must cast it to whatever the
/// producer stored. In this file the item identifier is the request GUID and the action name is
/// empty.
/// </summary>
public class RequestQueueDataForVenue
{
    public object _queueItem;
    public string _itemIdentifier;
    public string _actionName;
    public string _eventName;
    public readonly string _actionModel;
    public bool IsRevalidate { get; set; }
    public bool IsTransformWholeVenue { get; set; }
    public string Axis { get; set; }

    public RequestQueueDataForVenue(object queueItem, string itemIdentifier,
        string actionName = "", string eventName = "",
        string actionModel = "", bool isRevalidate = false,
        bool isTransformWholeVenue = false, string axis = null)
    {
        _queueItem = queueItem;
        _itemIdentifier = itemIdentifier;
        _actionName = actionName;
        _eventName = eventName;
        _actionModel = actionModel;
        IsRevalidate = isRevalidate;
        IsTransformWholeVenue = isTransformWholeVenue;
        Axis = axis;
    }
}

public class PropertyUpdateRequestModel
{
    public List<string> AssetIds { get; set; }
    public Dictionary<string, string> Properties { get; set; }
}
