/*
 * Handles undo and redo for the venue scene and the acoustics pages, and records snapshots when
 * other components report changes. Public undo and redo requests are deserialized on a worker
 * thread, wrapped with a fresh GUID, and handed to VenueRequestQueueHandler, which either queues
 * them or runs the private callback at once. On success the callback sends the restored data and
 * the new undo/redo state to the front end, raises a change event, and for acoustics pages reloads
 * arrays and SPL. The change-event handlers create snapshots but ignore events raised by this
 * instance, so an undo or redo does not record itself as a new step.
 */
using System.Reflection;
using Infrastructure;
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.FEResponse;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Settings;
using PredictionDTO.UndoRedoDTO;
using Utilities;
using VenueSynthesisService.Interfaces;
using PredictionDTO.Ucf;

namespace PredictionAPIHandler.Handlers;

/// <summary>
/// Carries the user action label with change events, and the handlers below read it as the label
/// passed to the snapshot.
/// </summary>
public class UserActionEventArgs : EventArgs
{
    public UserActionEventArgs(string userAction)
    {
        UserAction = userAction;
    }

    public string UserAction { get; }
}


public class UndoRedoHandler : IUndoRedoHandler
{
    private readonly IUndoRedoService _undoRedoService;
    /// <summary>
    /// Used both to send messages to the front end and to read the active tab's page type, which
    /// SendUndoRedoStateToFE compares against.
    /// </summary>
    private readonly ISolrozoManager _solrozoManager;
    private readonly IPredictionEvents _predictionEvents;
    private readonly IArraySystemsService _arraySystemsService;
    private readonly INewArrayLoaderService _newArrayLoaderService;
    private readonly ISplPersistencyHandler _splPersistencyHandler;

    public UndoRedoHandler(IUndoRedoService undoRedoService, ISolrozoManager solrozoManager, IPredictionEvents predictionEvents,
        IArraySystemsService arraySystemsService, INewArrayLoaderService newArrayLoaderService,
        ISplPersistencyHandler splPersistencyHandler)
    {
        _undoRedoService = undoRedoService;
        _solrozoManager = solrozoManager;
        _predictionEvents = predictionEvents;
        _arraySystemsService = arraySystemsService;
        _newArrayLoaderService = newArrayLoaderService;
        _splPersistencyHandler = splPersistencyHandler;
        // These subscriptions are removed only in the finalizer at the end of the class.
        _predictionEvents.VenueChanged += OnVenueChanged;
        _predictionEvents.AcousticsDataChanged += OnAcousticsDataChanged;
    }

    private void OnVenueChanged(object? sender, EventArgs eventArgs)
    {
        // The args are read as UserActionEventArgs. No snapshot is made for events raised by this
        // handler, for the "Paste Here Temp" action, or while RequestQueue reports that SignalR
        // traffic should be dropped.
        var userAction = eventArgs as UserActionEventArgs;

        // skip processing if the data is coming with in same context
        // Handled to avoid old event handling
        if (sender != this && userAction!.UserAction != "Paste Here Temp" && !RequestQueue.ShouldDropSignalR())
        {
            // Venue snapshots are recorded under page type "1" with the action label, and the
            // resulting undo/redo state is pushed to the front end.
            var canvasStateResponse = _undoRedoService.CreateNewSnapshot("1", userAction.UserAction);
            SendUndoRedoStateToFE(canvasStateResponse);
        }
    }
    private void OnAcousticsDataChanged(object? sender, EventArgs eventArgs)
    {
        // skip processing if the data is coming with in same context
        // Handled to avoid old event handling

        if (sender == this) return;
        var userAction = eventArgs as UserActionEventArgs;
        // Acoustics changes are recorded against the active tab, but when tab "1" is active they
        // are filed under "2", so an acoustics snapshot is never recorded under page type "1".
        var activeTab = _solrozoManager.ActiveTabInfo == "1" ? "2" : _solrozoManager.ActiveTabInfo;
        var canvasStateResponse = _undoRedoService.CreateNewSnapshot(activeTab,
            userAction!.UserAction);

        SendUndoRedoStateToFE(canvasStateResponse);
    }

    /// <summary>
    /// Because this is async void over Task.Run, it returns to the caller at once, and errors are
    /// logged inside the task rather than rethrown.
    /// </summary>
    public async void UndoRequest(string body)
    {
        await Task.Run(() =>
        {
            try
            {
                var undoRedoRequest = JsonConvert.DeserializeObject<UndoRedoCustomDTO>(body);
                if (undoRedoRequest != null)
                {
                    var guid = Guid.NewGuid().ToString();
                    // When RequestQueue reports that this request is not next in command, the
                    // client's action index is replaced with 0.
                    if (!RequestQueue.IsNextInCommand())
                        undoRedoRequest.CustomActionIndex = 0;
                    var requestQueueDataForVenue = new RequestQueueDataForVenue(undoRedoRequest, guid, string.Empty);
                    // The private overload is the callback, which VenueRequestQueueHandler either
                    // queues under the GUID or invokes immediately when queuing isn't allowed.
                    Action<object>? action = UndoRequest;
                    VenueRequestQueueHandler.ProcessRequest(guid, requestQueueDataForVenue, action!);
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        });
    }

    private void UndoRequest(object data)
    {
        try
        {
            var requestQueueDataForVenue = (RequestQueueDataForVenue)data;
            var undoRedoCustomDto = (UndoRedoCustomDTO)requestQueueDataForVenue._queueItem;
            // Only the page type is set here. After the service call, the steps below read
            // ThreeJsData, AcousticsData and UndoRedoStateDTO from this same object.
            var undoRedoData = new UndoRedoData(undoRedoCustomDto.PageType, null, null, null);
            var result = _undoRedoService.Undo(undoRedoData, undoRedoCustomDto.CustomActionIndex);
            // Any result other than the literal "FAILURE" counts as success and is forwarded as
            // the response status, and on failure nothing is sent.
            if (result != "FAILURE")
            {
                SendToSignalR(undoRedoData, "prediction.geometry.undo", result, string.Empty);
                SendUndoRedoStateToFE(undoRedoData.UndoRedoStateDTO);
                // Fired with this handler as sender, so OnVenueChanged and OnAcousticsDataChanged
                // skip it while other subscribers still see the change.
                FireDBChangeEvent(undoRedoData.PageType, "Action");
                PostUndoRedoAcousticsOperations(undoRedoCustomDto.PageType, undoRedoData.AcousticsData);
            }
        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
        }
    }

    /// <summary>
    /// For any page other than "1", the local array DTOs are reset from the restored arrays. Page
    /// "3" also resends boundary planes and clears 3D and 2D SPL results, page "2" re-triggers SPL
    /// for every system-group array, and every page ends by updating the export-PDF button state.
    /// </summary>
    private void PostUndoRedoAcousticsOperations(string pageType, AcousticsDTO? acousticsDTO)
    {
        // need local arrays to get recalculated for undo and redo operations.
        if (pageType != "1")
        {
            _newArrayLoaderService.ResetLocalArrayDTOOnUndoRedo(acousticsDTO.ArraysDTO);
            if (pageType == "3")
            {
                SendBoundaryPlanes(acousticsDTO.ArraysDTO);
                _splPersistencyHandler.Set3dSplPersistenceFlagsAndSendClear3dSplToFE();
                _splPersistencyHandler.Clear2dSplCacheAndSendClear2dSplToFE();
            }
        }

        if (pageType == "2")
        {
            var systemGroupArrayIds = _arraySystemsService.GetAllSystemGroupArrayIds();
            // An empty id list raises no SPL event.
            if (systemGroupArrayIds.Count > 0)
            {
                TriggerSPL(systemGroupArrayIds);
            }
        }
        _solrozoManager.SendExportPdfButtonStateToFE(_arraySystemsService.IsAnySystemGroupVisible());
    }

    private void TriggerSPL(List<string> systemGroupArrayIds)
    {
        // SPL is requested for Location 2D data with this handler as sender.
        _predictionEvents.FireSPLChangedEvent(this, new SPLEventArgs
        {
            SystemGroupArrayIds = systemGroupArrayIds,
            Acoustic2DData = Acoustic2DData.Location
        });
    }

    private void SendBoundaryPlanes(NewAceArraysDto arraysDto)
    {
        var boundaryPlanes = _arraySystemsService.GetBoundaryPlanes(arraysDto);
        // The boundary planes go out under their own event name with a fixed SUCCESS status.
        var response = new BoundaryPlanesResponseDTO(boundaryPlanes, "prediction.geometry.boundaryplane", "SUCCESS", string.Empty);
        _solrozoManager.SendMessageAsync(response);
    }

    public async void RedoRequest(string body)
    {
        await Task.Run(() =>
        {
            try
            {
                var undoRedoRequest = JsonConvert.DeserializeObject<UndoRedoCustomDTO>(body);
                if (undoRedoRequest != null)
                {
                    var guid = Guid.NewGuid().ToString();
                    var requestQueueDataForVenue = new RequestQueueDataForVenue(undoRedoRequest, guid, string.Empty);
                    // Unlike UndoRequest, the wrapper is built before the index reset. It holds
                    // the same object, so the callback still sees the reset value.
                    if (!RequestQueue.IsNextInCommand())
                        undoRedoRequest.CustomActionIndex = 0;
                    Action<object>? action = RedoRequest;
                    VenueRequestQueueHandler.ProcessRequest(guid, requestQueueDataForVenue, action!);
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        });
    }


    private void RedoRequest(object data)
    {
        try
        {
            var requestQueueDataForVenue = (RequestQueueDataForVenue)data;
            var undoRedoCustomDto = (UndoRedoCustomDTO)requestQueueDataForVenue._queueItem;
            // A null payload skips the redo entirely without logging.
            if (undoRedoCustomDto != null)
            {
                var undoRedoData = new UndoRedoData(undoRedoCustomDto.PageType, null, null, null);
                var result = _undoRedoService.RedoTransaction(undoRedoData, undoRedoCustomDto.CustomActionIndex);
                if (result != "FAILURE")
                {
                    SendToSignalR(undoRedoData, "prediction.geometry.redo", result, string.Empty);
                    SendUndoRedoStateToFE(undoRedoData.UndoRedoStateDTO);
                    FireDBChangeEvent(undoRedoData.PageType, "Action");
                    PostUndoRedoAcousticsOperations(undoRedoCustomDto.PageType, undoRedoData.AcousticsData);
                }
            }
        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
        }
    }
    /// <summary>
    /// For the undo and redo operations on Venue
    /// </summary>
    /// <param name="undoRedoData"></param>
    /// <param name="eventType"></param>
    /// <param name="status"></param>
    /// <param name="statusMessage"></param>
    private void SendToSignalR(UndoRedoData undoRedoData, string eventType, string status, string statusMessage)
    {
        // Page "1" replies with the scene (ThreeJs) data, and every other page replies with
        // acoustics data built by GetAcousticsData.
        if (undoRedoData.PageType == "1")
        {
            var responseDTO = new ThreeJsDataResponseDTO(undoRedoData.ThreeJsData, eventType, status, statusMessage);
            _solrozoManager.SendMessageAsync(responseDTO);
        }
        else
        {
            var acousticsData = GetAcousticsData(undoRedoData);
            var responseDTO = new AcousticsDataResponseDTO(acousticsData, eventType, status, statusMessage);
            _solrozoManager.SendMessageAsync(responseDTO);
        }
    }

    /// <summary>
    /// Builds the front-end payload from a snapshot. Most settings are assigned as they are, while
    /// SPL-vs-distance, probe and auto-splay entries are narrowed to the one whose id matches
    /// AcousticStateSettings.ActiveSystemGroupArrayId, or null if none matches. With no acoustics
    /// data, an empty MappingData is still attached.
    /// </summary>
    private AcousticsData GetAcousticsData(UndoRedoData undoRedoData)
    {
        // For the undo and redo operations on Acoustics
        var acousticsData = new AcousticsData();

        var mappingData = new MappingData();

        if (undoRedoData.AcousticsData != null)
        {
            mappingData.MapPlanes3d = undoRedoData.AcousticsData.MapPlanes3d;
            mappingData.MapPlanes2d = undoRedoData.AcousticsData.MapPlanes2d;
            mappingData.DirectSPLSettingsDTO = undoRedoData.AcousticsData.DirectSPLSettingsDTO;
            mappingData.MeldavelMappingSettingsDto = undoRedoData.AcousticsData.MeldavelMappingSettingsDto;
            mappingData.DelaySpreadSplSettingsDto = undoRedoData.AcousticsData.DelaySpreadSplSettingsDto;
            mappingData.SPLvsDistanceSettings = undoRedoData.AcousticsData.SPLvsDistanceSettings.FirstOrDefault(x =>
                x.SystemGroupArrayId == AcousticStateSettings.ActiveSystemGroupArrayId);
            mappingData.ProbesData = undoRedoData.AcousticsData.ProbesData.FirstOrDefault(x =>
                x.SystemGroupArrayID == AcousticStateSettings.ActiveSystemGroupArrayId);
            mappingData.AutoSplayPoints = undoRedoData.AcousticsData.AutoSplayPoints.FirstOrDefault(x =>
                x.SystemGroupArrayID == AcousticStateSettings.ActiveSystemGroupArrayId);
            mappingData.RayShadowing = undoRedoData.AcousticsData.RayShadowing;
            mappingData.CoverageOption = undoRedoData.AcousticsData.CoverageOption;

            acousticsData.SystemGroupDTOs = undoRedoData.AcousticsData.SystemGroupDTOs;
            acousticsData.SystemGroupsIdLinkedList = undoRedoData.AcousticsData.SystemGroupsIdLinkedList;
        }

        acousticsData.MappingData = mappingData;
        return acousticsData;
    }

    private void FireDBChangeEvent(string pageType, string actionName)
    {
        // Page "1" raises VenueChanged, and any other page raises AcousticChanged, both carrying
        // the action name.
        if (string.Compare(pageType, "1") == 0)
            _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(actionName)); // request DB
        else
            _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs(actionName)); // request DB
    }

    /// <summary>
    /// Sending undo redo state to FE
    /// </summary>
    /// <param name="undoRedoStateDTO"></param>
    private void SendUndoRedoStateToFE(UndoRedoStateDTO undoRedoStateDTO)
    {
        // State is sent only for the tab the front end has open. For example, state with page type
        // "2" while tab "1" is active is not sent.
        if (_solrozoManager.ActiveTabInfo == undoRedoStateDTO.PageType)
            _solrozoManager.SendMessageAsync(undoRedoStateDTO);
    }

    /// <summary>
    /// The service picks the undo/redo details for the given page type, and the same active-tab
    /// check then applies.
    /// </summary>
    public void SendUndoRedoDetailsToFE(string pageType)
    {
        var undoRedoStateDTO = _undoRedoService.GetUndoRedoDetailsForActiveTab(pageType);

        SendUndoRedoStateToFE(undoRedoStateDTO);
    }

    /// <summary>
    /// Sends two messages from one current snapshot: first the scene data, then the acoustics data
    /// narrowed to the active system group.
    /// </summary>
    public void SendCurrentSnapshot()
    {
        // scene data
        var undoRedoData = _undoRedoService.GetCurrentSnapshot();

        var response = new ThreeJsDataResponseDTO(undoRedoData.ThreeJsData, "prediction.geometry.currentvenuesnapshot",
            "SUCCESS", string.Empty, string.Empty);
        _solrozoManager.SendMessageAsync(response);

        // acoustics data
        // gets the mapping data for the active array
        var acousticsData = GetAcousticsData(undoRedoData);

        var sendCurrentSnapshot = new AcousticsDataResponseDTO(acousticsData,
            "prediction.geometry.currentacousticsnapshot", "SUCCESS", string.Empty);
        _solrozoManager.SendMessageAsync(sendCurrentSnapshot);
    }

    /// <summary>
    /// Unlike SendCurrentSnapshot, this sends only the scene data, under the open-project event.
    /// </summary>
    public void SendVenueSnapshotForReloadApplication()
    {
        // scene data
        var undoRedoData = _undoRedoService.GetCurrentSnapshot();

        var venueSceneData = new ThreeJsDataResponseDTO(undoRedoData.ThreeJsData, "prediction.geometry.openproject",
            "SUCCESS", string.Empty, string.Empty);

        _solrozoManager.SendMessageAsync(venueSceneData);
    }

    ~UndoRedoHandler()
    {
        // Detaches from the events subscribed in the constructor.
        _predictionEvents.VenueChanged -= OnVenueChanged;
        _predictionEvents.AcousticsDataChanged -= OnAcousticsDataChanged;
    }
}
