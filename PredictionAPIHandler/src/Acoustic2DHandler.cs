/*
 * Answers a request for 2D acoustic planes for one system group array, either from a local cache
 * or by asking ACE to compute them. TriggerAcoustic2D records the request under a new GUID and
 * registers this handler with the array-load notifier. Notify then handles that id: it reuses
 * cached planes, forwards the arrays and project settings to ACE, or only refreshes events. When
 * ACE replies, On2DDataReceived sorts and stores the planes, updates the array's ACE output, sends
 * the result to the front end and fires the planes-changed event. The pending-request dictionary
 * ties these steps together.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.FEResponse;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Settings;
using PredictionDTO.Ucf;
using PredictionSnapshots.Interfaces;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Utilities;
using VenueSynthesisService.Interfaces;

namespace PredictionAPIHandler.Handlers;

public class Acoustic2DHandler : IAcoustic2DHandler, IArrayLoaderWatcher
{
    private readonly ISolrozoManager _solrozoManager;
    private readonly IProjectSettingsSnapshot _projectSettingsSnapshot;
    private readonly IArraySystemsService _arraySystemsService;
    private readonly IAcoustic2DService _acoustic2DService;
    private readonly INewArrayLoaderService _newArrayLoaderService;
    private readonly IPredictionEvents _predictionEvents;
    private readonly ILoadArraysNotifier _loadArraysNotifier;
    private readonly IAcoustics2DDataService _acoustics2DDataService;
    private readonly IHeadroomService _headroomService;
    private readonly ISignallingEvents _signallingEvents;
    private readonly IAceCommunicator _aceCommunicator;
    /// <summary>
    /// Keyed by request id. Entries are added in TriggerAcoustic2D and removed in
    /// On2DDataReceived, or in Notify for cache hits and requests with no 2D data.
    /// </summary>
    private readonly ConcurrentDictionary<string, Acoustic2DRequest> _requestIdArrayIdCollection = new();

    /// <summary>
    /// The repository passed as spl2DLocalRepo is stored as the 2D planes-and-rays data service,
    /// which Notify reads and On2DDataReceived writes.
    /// </summary>
    public Acoustic2DHandler(ISolrozoManager solrozoManager, IProjectSettingsSnapshot projectSettingsSnapshot, IArraySystemsService arraySystemsService,
        IAcoustic2DService acoustic2DService, INewArrayLoaderService newArrayLoaderService, IPredictionEvents predictionEvents,
        ILoadArraysNotifier loadArraysNotifier, IAcoustics2DDataService spl2DLocalRepo, IHeadroomService headroomService, ISignallingEvents signallingEvents, IAceCommunicator aceCommunicator)
    {
        _solrozoManager = solrozoManager;
        _projectSettingsSnapshot = projectSettingsSnapshot;
        _arraySystemsService = arraySystemsService;
        _acoustic2DService = acoustic2DService;
        _newArrayLoaderService = newArrayLoaderService;
        _predictionEvents = predictionEvents;
        _loadArraysNotifier = loadArraysNotifier;
        _acoustics2DDataService = spl2DLocalRepo;
        _headroomService = headroomService;
        _signallingEvents = signallingEvents;
        _aceCommunicator = aceCommunicator;
    }

    public void TriggerAcoustic2D(string systemGroupArrayId,
        string activeTab, SPLEventArgs splEventArgs, Spl2dPostprocessing spl2DPostprocessing)
    {
        // Waits up to five seconds for the GCF snapshot. A timeout is only logged and the request
        // still goes ahead, so planes sent to ACE may come from an older snapshot.
        if (!_signallingEvents.GcfSnapshotSignal.WaitOne(PredictionConstants.FIVE_SECONDS_TIMEOUT))
        {
            PredictionLogger.Error("GcfSnapshot is not ready. The Planes data sent to ACE may not be correct with Geom3Dto2D request");
        }

        // Each call gets a fresh GUID, so repeated triggers for the same array are kept as
        // separate pending entries.
        var requestId = Guid.NewGuid().ToString();
        _requestIdArrayIdCollection[requestId] = new Acoustic2DRequest
        {
            SystemGroupArrayId = systemGroupArrayId,
            Acoustic2DData = splEventArgs.Acoustic2DData,
            PropertyRequestId = splEventArgs.PropertyRequestId,
            UndoRedoActionName = splEventArgs.UndoRedoActionName,
            ActiveTab = activeTab,
            IsSplActiveTabChanged = splEventArgs.IsSplActiveTabChanged,
            Spl2DPostprocessing = spl2DPostprocessing,
            IsOffAxis = splEventArgs.IsOffAxis
        };

        // Registers this handler as the watcher for this request id, limited to the single
        // requested array.
        _loadArraysNotifier.NotifyWhenReady(requestId, new LoadArrayWatcher { Sender = this, SystemGroupArrayIds = new List<string> { systemGroupArrayId } });
    }

    public void Notify(string requestId)
    {
        // The indexer throws if the id is unknown, so a request id registered by TriggerAcoustic2D
        // is required.
        var acoustic2DRequest = _requestIdArrayIdCollection[requestId];
        var newArraysDto = _newArrayLoaderService.GetArraysDataFromLocal(new List<string> { acoustic2DRequest.SystemGroupArrayId });
        acoustic2DRequest.NewAceArraysDto = newArraysDto;
        var projectSettingsACE = _projectSettingsSnapshot.ProjectData;
        // ACE is only consulted when local array data exists, project settings are loaded and the
        // caller wants a redraw; if arrays or settings are missing and a redraw was asked for, the
        // entry is just removed and nothing is sent.
        if (newArraysDto.Arrays.Count > 0 && projectSettingsACE != null &&
            acoustic2DRequest.Acoustic2DData != Acoustic2DData.NoRedraw)
        {
            // A cache hit answers at once with status SUCCESS and follows the same headroom and
            // event steps as an ACE reply.
            if (_acoustics2DDataService.TryGet2DPlanesAndRaysData(acoustic2DRequest.SystemGroupArrayId,
                    out var acoustic2DPlanesToFE))
            {
                _acoustic2DService.UpdateVariableDataWith2DFEResponse(acoustic2DPlanesToFE, acoustic2DRequest);
                Send2dPlanesResponse(acoustic2DPlanesToFE, "SUCCESS");
                RefreshHeadroom(acoustic2DRequest.SystemGroupArrayId);
                Fire2dPlanesChangedEvent(acoustic2DRequest);
            }
            else
            {
                SendDataToAce(newArraysDto, projectSettingsACE, requestId);
                // Returns without removing the entry, because On2DDataReceived has to find it when
                // ACE replies.
                return;
            }
        }
        else if (acoustic2DRequest.Acoustic2DData == Acoustic2DData.NoRedraw)
        {
            RefreshHeadroom(acoustic2DRequest.SystemGroupArrayId);
            Fire2dPlanesChangedEvent(acoustic2DRequest);
        }

        _requestIdArrayIdCollection.TryRemove(requestId, out _);
    }

    private void RefreshHeadroom(string systemGroupArrayId)
    {
        // Lower-cases "None" to "none"; the limit indication is only refreshed when the 2D active
        // tab is "none" or "autosplay".
        var activeTab = "None".ToLower();
        if (AcousticStateSettings.TwoDActiveTab.Equals(activeTab) || AcousticStateSettings.TwoDActiveTab.Equals("autosplay"))
        {
            _predictionEvents.FireRefreshLimitIndication(this, new LimitIndicationEventArgs { ActiveSplPanel = activeTab, SystemGroupArrayIds = new List<string>() { systemGroupArrayId } });
        }
    }

    private void Fire2dPlanesChangedEvent(Acoustic2DRequest request)
    {
        _predictionEvents.FireTwoDPlanesChangedEvent(this, new TwoDPlanesEventArgs
        {
            SystemGroupArrayId = request.SystemGroupArrayId,
            ActiveTab = request.ActiveTab,
            Acoustic2DData = request.Acoustic2DData,
            ActionName = request.UndoRedoActionName,
            IsSplActiveTabChanged = request.IsSplActiveTabChanged,
            Spl2DPostprocessing = request.Spl2DPostprocessing,
            IsOffAxis = request.IsOffAxis
        });
    }

    private void SendDataToAce(NewAceArraysDto arraysDto, ProjectSettingsACE projectSettingsACE, string requestId)
    {
        // The arrays, the SPL planes and the project settings are serialized together as one JSON
        // payload, and the request id lets the reply be matched to its pending entry.
        var planes = _arraySystemsService.GetSplPlanes(true, false, true);
        var quickSPLData = new QuickSPLData
        {
            Planes = planes,
            Arrays = arraysDto.Arrays,
            ProjectData = projectSettingsACE
        };

        var quickSPLDataString = Newtonsoft.Json.JsonConvert.SerializeObject(quickSPLData);
        _aceCommunicator.SendAcoustic2DData(quickSPLDataString, requestId, On2DDataReceived);
    }

    private void On2DDataReceived(ACEDataStructure aceDataStructure)
    {
        // After ACE responds, remove the request from the dictionary.
        var requestId = aceDataStructure.RequestID;
        // Only the first reply for a pending id is handled. TryRemove makes a duplicate or unknown
        // id do nothing.
        if (_requestIdArrayIdCollection.TryRemove(requestId, out var acoustic2DRequest))
        {
            // The entry is already removed at this point, so a reply of another operation type
            // ends the request without sending anything or firing events.
            if (!aceDataStructure.OperationType.Equals("Geom3Dto2D")) { return; }
            Acoustic2DPlanesToFE? acoustic2DPlanesToFE = null;
            NewAcoustic2DAceResponse? newAcoustic2DAceResponse = null;
            var responseStatus = aceDataStructure.Status.ToString();
            var data = aceDataStructure.Data;

            // Any failure while parsing or mapping is logged. Execution then goes on, so the front
            // end still receives the raw status together with whatever planes were built before
            // the failure, which may be null.
            try
            {
                if (responseStatus.Equals("SUCCESS"))
                {
                    newAcoustic2DAceResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<NewAcoustic2DAceResponse>(data);
                    SortPlanes2D(newAcoustic2DAceResponse.Acoustic2DAceResponse);
                    UpdateArrayIdPlanes2dCollection(acoustic2DRequest, newAcoustic2DAceResponse);
                    acoustic2DPlanesToFE = _acoustic2DService.GetAcoustic2DFEResponse(newAcoustic2DAceResponse.Acoustic2DAceResponse, acoustic2DRequest);
                    // Writes the ACE output onto the array DTO that Notify stored on the request,
                    // so the load-output event below carries it.
                    var systemGroupArrayDto = acoustic2DRequest.NewAceArraysDto.Arrays.Find(x => x.Id == acoustic2DRequest.SystemGroupArrayId);
                    systemGroupArrayDto!.AceOutput = newAcoustic2DAceResponse.NewLoadArraysAceOutput;
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
            Send2dPlanesResponse(acoustic2DPlanesToFE, responseStatus);
            // The result is stored for this array, so a later Notify for it takes the cache path
            // and does not call ACE again.
            _acoustics2DDataService.AddUpdate2DPlanesAndRaysData(acoustic2DRequest.SystemGroupArrayId, acoustic2DPlanesToFE!);
            var activeTab = "None".ToLower();
            if (AcousticStateSettings.TwoDActiveTab.Equals(activeTab) || AcousticStateSettings.TwoDActiveTab.Equals("autosplay"))
            {
                _predictionEvents.OnLoadArrayOutputReceived(this, new LoadArraysResponseEventArgs
                {
                    NewAceArraysDto = acoustic2DRequest.NewAceArraysDto,
                    UndoRedoActionName = string.Empty,
                    Status = responseStatus,
                    StatusMessage = aceDataStructure.StatusMessage
                });

                // Headroom is only updated when the reply deserialized, since it needs the ACE
                // output.
                if (newAcoustic2DAceResponse != null)
                {
                    _headroomService.UpdateHeadroomData(activeTab, new List<NewLoadArraysAceOutput>
                        { newAcoustic2DAceResponse.NewLoadArraysAceOutput });
                }
            }
            Fire2dPlanesChangedEvent(acoustic2DRequest);
        }
    }

    private void Send2dPlanesResponse(Acoustic2DPlanesToFE? acoustic2DPlanesToFE, string status)
    {
        // The topic "prediction.geometry.acoustic2dplanes" and the status go along with the
        // planes; the message text is empty.
        var acoustic2DPlanesResponseDTO = new Acoustic2DPlanesResponseDTO(acoustic2DPlanesToFE, "prediction.geometry.acoustic2dplanes",
            status, string.Empty);
        _solrozoManager.SendMessageAsync(acoustic2DPlanesResponseDTO);
    }

    private void UpdateArrayIdPlanes2dCollection(Acoustic2DRequest acoustic2DRequest,
        NewAcoustic2DAceResponse newAcoustic2DAceResponse)
    {
        // Adds or replaces the ACE planes for this array. A reply with no Acoustic2DAceResponse
        // leaves the earlier entry in place.
        if (newAcoustic2DAceResponse.Acoustic2DAceResponse is not null)
        {
            if (_acoustic2DService.ArrayIdPlanes2dCollection.ContainsKey(acoustic2DRequest.SystemGroupArrayId))
            {
                _acoustic2DService.ArrayIdPlanes2dCollection[acoustic2DRequest.SystemGroupArrayId] =
                    newAcoustic2DAceResponse.Acoustic2DAceResponse;
            }
            else
            {
                _acoustic2DService.ArrayIdPlanes2dCollection.Add(acoustic2DRequest.SystemGroupArrayId,
                    newAcoustic2DAceResponse.Acoustic2DAceResponse);
            }
        }
    }

    /// <summary>
    /// Sorts each plane list present by the first P2RZiPhi value, ascending. For example, values
    /// 30, -10 and 0 come out as -10, 0, 30. OrderBy is stable, so ties keep ACE's order. Every
    /// plane needs at least one P2RZiPhi element.
    /// </summary>
    private void SortPlanes2D(Acoustic2DAceResponse acoustic2DPlanes)
    {
        if (acoustic2DPlanes.Planes2D is not null)
        {
            acoustic2DPlanes.Planes2D = acoustic2DPlanes.Planes2D.OrderBy(x => x.P2RZiPhi[0]).ToList();
        }

        if (acoustic2DPlanes.Planes2DOffAxisPositive is not null)
        {
            acoustic2DPlanes.Planes2DOffAxisPositive = acoustic2DPlanes.Planes2DOffAxisPositive.OrderBy(x => x.P2RZiPhi[0]).ToList();
        }

        if (acoustic2DPlanes.Planes2DOffAxisNegative is not null)
        {
            acoustic2DPlanes.Planes2DOffAxisNegative = acoustic2DPlanes.Planes2DOffAxisNegative.OrderBy(x => x.P2RZiPhi[0]).ToList();
        }
    }
}
