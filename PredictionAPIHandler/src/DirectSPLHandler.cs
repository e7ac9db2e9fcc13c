/*
 * Runs direct SPL, delay spread and MELDAVEL 2D mapping predictions. A settings request stores its
 * DTO. If auto-calculate or an explicit trigger is set, it clears old results, announces the start
 * and queues a request. TriggerDirectSPL records the request in _requestIds and gives the
 * load-arrays notifier a watcher that names this handler as Sender. Notify, the
 * IArrayLoaderWatcher member, then either sends the data to ACE with OnDirectSPL as the reply
 * callback or drops the request with a warning. OnDirectSPL removes the request, forwards the
 * reply, attaches array outputs and updates headroom. The trigger value selects message names,
 * plane options, array ids and clear flags throughout.
 */
namespace PredictionAPIHandler.Handlers;

using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;
using Infrastructure;
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.FEResponse;
using PredictionDTO.Ucf;
using PredictionSnapshots.Interfaces;
using Utilities;
using VenueSynthesisService.Interfaces;

/// <summary>
/// Runs direct SPL, delay spread and MELDAVEL 2D mapping predictions through one pipeline, keyed by
/// DirectSPLTrigger. A request is recorded under a new id, waits until any array loads it depends
/// on are ready, then goes to ACE, and its reply is relayed to the front end.
/// </summary>
public class DirectSPLHandler : IDirectSPLHandler, IArrayLoaderWatcher
{
    private readonly ISolrozoManager _solrozoManager;
    private readonly ISPLService _splService;
    private readonly IDirectSPLService _directSPLService;
    /// <summary>
    /// Requests waiting for array loads or an ACE reply, keyed by request id. An entry is added in
    /// TriggerDirectSPL and removed when OnDirectSPL receives a reply for that id, or in Notify
    /// when nothing is sent to ACE.
    /// </summary>
    private ConcurrentDictionary<string, DirectSplRequest> _requestIds { get; set; } = new ();
    private readonly IProjectSettingsSnapshot _projectSettingsSnapshot;
    private readonly IArraySystemsService _arraySystemsService;

    private readonly IPredictionEvents _predictionEvents;
    private readonly IDelaySpreadService _delaySpreadService;
    private readonly IMeldavelMappingService _meldavelMappingService;
    private readonly ILoadArraysNotifier _loadArraysNotifier;
    private readonly IHeadroomService _headroomService;
    private readonly ISignallingEvents _signallingEvents;

    /// <summary>
    /// Sends data and cancellations keyed by request id; replies come back through the OnDirectSPL
    /// callback passed with each send.
    /// </summary>
    private readonly IAceCommunicator _aceCommunicator;
    /// <summary>
    /// ResetHeadroomData resets and then waits on its ArrayLoadComplete handle, so that method
    /// blocks until the limit-indication reset signals completion.
    /// </summary>
    private readonly INewArrayLoaderHandler _newArrayLoaderHandler;
    /// <summary>
    /// One stopwatch is shared by all requests and is used only while AppSettingsHelper.RunTimers
    /// is set. TriggerDirectSPL restarts it, and a cancel or a reply stops it. With overlapping
    /// requests, the logged time runs from the most recent trigger.
    /// </summary>
    private readonly Stopwatch _stopwatch = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="DirectSPLHandler"/> class.
    /// </summary>
    /// <param name="solrozoManager">instance of <see cref="ISolrozoManager"/>.</param>
    /// <param name="splService">instance of <see cref="ISPLService"/>.</param>
    /// <param name="directSPLService">instance of <see cref="IDirectSPLService"/>.</param>
    /// <param name="projectSettingsSnapshot">instance of <see cref="IProjectSettingsSnapshot"/>.</param>
    /// <param name="arraySystemsService">instance of <see cref="IArraySystemsService"/>.</param>
    /// <param name="predictionEvents">instance of <see cref="IPredictionEvents"/>.</param>
    /// <param name="delaySpreadService">instance of <see cref="IDelaySpreadService"/>.</param>
    /// <param name="meldavelMappingService">instance of <see cref="IMeldavelMappingService"/>.</param>
    /// <param name="loadArraysNotifier">instance of <see cref="ILoadArraysNotifier"/>.</param>
    /// <param name="headroomService">instance of <see cref="IHeadroomService"/>.</param>
    /// <param name="signallingEvents">instance of <see cref="ISignallingEvents"/>.</param>
    /// <param name="aceCommunicator">instance of <see cref="IAceCommunicator"/>.</param>
    /// <param name="newArrayLoaderHandler">instance of <see cref="INewArrayLoaderHandler"/>.</param>
    public DirectSPLHandler(ISolrozoManager solrozoManager, ISPLService splService, IDirectSPLService directSPLService, IProjectSettingsSnapshot projectSettingsSnapshot, IArraySystemsService arraySystemsService, IPredictionEvents predictionEvents, IDelaySpreadService delaySpreadService, IMeldavelMappingService meldavelMappingService, ILoadArraysNotifier loadArraysNotifier, IHeadroomService headroomService, ISignallingEvents signallingEvents, IAceCommunicator aceCommunicator, INewArrayLoaderHandler newArrayLoaderHandler)
    {
        _solrozoManager = solrozoManager;
        _splService = splService;
        _directSPLService = directSPLService;
        _projectSettingsSnapshot = projectSettingsSnapshot;
        _arraySystemsService = arraySystemsService;
        _predictionEvents = predictionEvents;
        _delaySpreadService = delaySpreadService;
        _meldavelMappingService = meldavelMappingService;
        _loadArraysNotifier = loadArraysNotifier;
        _headroomService = headroomService;
        _signallingEvents = signallingEvents;
        _aceCommunicator = aceCommunicator;
        _newArrayLoaderHandler = newArrayLoaderHandler;
    }

    /// <summary>
    /// Deserializes the JSON body and stores it on the direct SPL service. It then either starts a
    /// new calculation or, when neither AutoCalculate nor TriggerSPL is set, only raises the
    /// acoustic-changed event under the same action name.
    /// </summary>
    public void SetDirectSPLSettingsRequest(string content)
    {
        SPLSettingsDTO direcSPLSettingsDto = JsonConvert.DeserializeObject<SPLSettingsDTO>(content);

        _directSPLService.SetDirectSPLSettings(direcSPLSettingsDto);

        // Order matters here. Clearing first resets the cleared flag and headroom limits. The
        // initiate message goes out only when arrays and planes exist. isPanelSetting is true, so
        // the run ends with the acoustic-changed event rather than 3D post-processing.
        if (direcSPLSettingsDto.AutoCalculate || direcSPLSettingsDto.TriggerSPL)
        {
            SendClearDirectSplSignalR(DirectSPLTrigger.DirectSpl);
            SendInitiateSplSignalR(DirectSPLTrigger.DirectSpl);
            TriggerDirectSPL(DirectSPLTrigger.DirectSpl, "Updated Direct SPL parameters", true);
        }
        else
        {
            _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs("Updated Direct SPL parameters"));
        }
    }

    public void ClearDirectSpl()
    {
        SendClearDirectSplSignalR(DirectSPLTrigger.DirectSpl);
    }

    public void ClearDelaySpread()
    {
        SendClearDirectSplSignalR(DirectSPLTrigger.DelaySpread);
    }

    /// <summary>
    /// Sends nothing itself; it registers the request and defers the ACE send until overlapping
    /// array loads are done. On any exception, the front end's wait is ended with an empty SUCCESS
    /// reply and the error is logged.
    /// </summary>
    public void TriggerDirectSPL(DirectSPLTrigger directSPLTrigger, string undoRedoActionName, bool isPanelSetting = false)
    {
        if (AppSettingsHelper.RunTimers)
        {
            _stopwatch.Restart();
        }

        // Waits up to PredictionConstants.FIVE_SECONDS_TIMEOUT for the Gcf snapshot signal. On
        // timeout it only logs and carries on with the request.
        if (!_signallingEvents.GcfSnapshotSignal.WaitOne(PredictionConstants.FIVE_SECONDS_TIMEOUT))
        {
            PredictionLogger.Error("GcfSnapshot is not ready. The Planes data sent to ACE may not be correct with DirectSPL request");
        }

        try
        {
            var splArrayIds = GetSplArrayIds(directSPLTrigger);

            // A fresh GUID per call lets several requests of one trigger be pending at once. The
            // same id is later used for the ACE send, a cancel and the reply lookup.
            string requestId = Guid.NewGuid().ToString();
            // The entry must exist before NotifyWhenReady, because Notify reads it by id and
            // throws if it is absent.
            _requestIds[requestId] = new DirectSplRequest()
            {
                DirectSPLTrigger = directSPLTrigger,
                SplArrayIds = splArrayIds,
                UndoRedoActionName = undoRedoActionName,
                IsPanelSetting = isPanelSetting,
            };

            // Only this request's arrays whose load is still in progress are watched. For example,
            // request arrays {A,B,C} with loads running for {B,D} give a watch list of {B}. An
            // empty list is still handed to the notifier.
            var systemGroupArrayIds = splArrayIds.Intersect(_loadArraysNotifier.GetSystemGroupArrayIdsForWhichLoadArrayIsInProgress()).ToList();
            var arrayLoaderWatcher = new LoadArrayWatcher()
            {
                Sender = this,
                SystemGroupArrayIds = systemGroupArrayIds,
            };

            _loadArraysNotifier.NotifyWhenReady(requestId, arrayLoaderWatcher);
        }
        catch (Exception ex)
        {
            StopProgressBar(directSPLTrigger);
            PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
        }
    }

    /// <summary>Sends the planes, project data, arrays and input signal settings of a pending request to ACE.</summary>
    /// <param name="requestId">The id of the pending request.</param>
    /// <exception cref="KeyNotFoundException">Throws when no request with the given id is pending.</exception>
    public void Notify(string requestId)
    {
        var directSplRequest = _requestIds[requestId];
        // The same "directspl" label is passed for every trigger, as in SendInitiateSplSignalR.
        var newAceArraysDto = _arraySystemsService.Get3dSplArrays(directSplRequest.SplArrayIds, "directspl");

        // The arrays are kept on the request because ProcessLoadArraysOutput later writes ACE
        // output into these same DTOs and publishes them.
        directSplRequest.NewAceArraysDto = newAceArraysDto;
        var planesSplOptionsDto = GetMapPlanes(directSplRequest.DirectSPLTrigger);
        // Uses the same three include flags as the plane fetch below, so the existence check and
        // the planes actually sent agree.
        var isSplPlaneExists = _arraySystemsService.IsSplPlanesExists(planesSplOptionsDto.IncludeAudiance, planesSplOptionsDto.IncludeVirtual, planesSplOptionsDto.IncludeArchitecture);

        // The send needs at least one array and at least one matching plane; otherwise the request
        // is dropped here.
        if (newAceArraysDto.Arrays.Count > 0 & isSplPlaneExists)
        {
            var directSplData = new DirectSPLData
            {
                Planes = _arraySystemsService.GetSplPlanes(planesSplOptionsDto.IncludeAudiance, planesSplOptionsDto.IncludeVirtual, planesSplOptionsDto.IncludeArchitecture),
                ProjectData = _projectSettingsSnapshot.ProjectData,
                Arrays = newAceArraysDto.Arrays,
                InputSignal = _splService.GetSPLSettingsACE(directSplRequest.DirectSPLTrigger),
            };

            string sendData = JsonConvert.SerializeObject(directSplData);
            // The request stays in _requestIds after the send until OnDirectSPL removes it on a
            // reply.
            _aceCommunicator.SendDirectSplData(sendData, requestId, directSplRequest.DirectSPLTrigger, OnDirectSPL);
        }
        else
        {
            // Removed first, so a later CancelDirectSPLRequest cannot pick a request that was
            // never sent to ACE.
            _requestIds.TryRemove(requestId, out _);
            ShowWarningNotification(directSplRequest, newAceArraysDto, isSplPlaneExists);
            // Raises the same completion event as the end of OnDirectSPL, so listeners see one
            // outcome whether or not ACE was involved.
            if (!directSplRequest.IsPanelSetting)
            {
                _predictionEvents.FirePostProcessing3dSpl(this, EventArgs.Empty);
            }
            else
            {
                _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs(directSplRequest.UndoRedoActionName));
            }
        }
    }

    /// <summary>
    /// Sends a FAILURE reply with a hint on the trigger's data channel. A missing plane takes
    /// precedence: whenever isSplPlaneExists is false, the plane message is chosen. The
    /// sound-source message is sent only when planes exist but no arrays were returned.
    /// </summary>
    private void ShowWarningNotification(DirectSplRequest request, NewAceArraysDto arraysDto, bool isSplPlaneExists)
    {
        string message = string.Empty;

        if ((arraysDto.Arrays.Count == 0 && !isSplPlaneExists) || !isSplPlaneExists)
        {
            message = "Add and enable the visibility of at least one Plane with a type matching the Plane mapping options selection";
        }
        else
        {
            message = "Unmute and enable the visibility of at least one sound source in the Venue";
        }

        var directSPLResponseDto = new DirectSPLResponseDTO(null, GetSplResponseSignalR(request.DirectSPLTrigger), "FAILURE", message);
        _solrozoManager.SendMessageAsync(directSPLResponseDto);
    }

    /// <summary>
    /// MELDAVEL 2D mapping has its own plane options; direct SPL and delay spread both use the direct
    /// SPL options.
    /// </summary>
    private PlanesSPLOptionsDTO GetMapPlanes(DirectSPLTrigger directSPLTrigger)
    {
        PlanesSPLOptionsDTO planesSplOptionsDto;
        if (directSPLTrigger == DirectSPLTrigger.MeldavelMapping)
        {
            planesSplOptionsDto = _meldavelMappingService.GetMapPlanes();
        }
        else
        {
            planesSplOptionsDto = _directSPLService.GetMapPlanes();
        }

        return planesSplOptionsDto;
    }

    /// <summary>
    /// Ends the front end's wait by sending a SUCCESS reply on the trigger's data channel, with no
    /// data and an empty message.
    /// </summary>
    private void StopProgressBar(DirectSPLTrigger directSPLTrigger)
    {
        var de = new DirectSPLResponseDTO(null, GetSplResponseSignalR(directSPLTrigger), "SUCCESS", string.Empty);
        _solrozoManager.SendMessageAsync(de);
    }

    /// <summary>
    /// Send Direct SPL Clear event.
    /// </summary>
    public void SendClearDirectSplSignalR(DirectSPLTrigger directSPLTrigger)
    {
        string signalRMethodName = string.Empty;

        // A trigger outside these three cases leaves the name empty. No message is then sent
        // below, but the flag and headroom resets still run.
        switch (directSPLTrigger)
        {
            case DirectSPLTrigger.DirectSpl:
                signalRMethodName = "prediction.geometry.cleardirectspl";
                break;
            case DirectSPLTrigger.DelaySpread:
                signalRMethodName = "prediction.geometry.cleardelayspread";
                break;
            case DirectSPLTrigger.MeldavelMapping:
                signalRMethodName = "prediction.geometry.cleardsw2dmapping";
                break;
        }

        // Direct SPL and MELDAVEL mapping keep a cleared flag; delay spread has none. OnDirectSPL sets
        // the flag back to false when results arrive.
        SetClearFlags(directSPLTrigger, true);

        if (!string.IsNullOrEmpty(signalRMethodName))
        {
            var message = new FEResponseDTO(signalRMethodName, "SUCCESS", string.Empty);
            _solrozoManager.SendMessageAsync(message);
        }

        // Runs after the clear message. For direct SPL and MELDAVEL mapping this call blocks until
        // the array loader signals completion.
        ResetHeadroomData(directSPLTrigger);
    }

    /// <summary>
    /// Headroom is tracked per tab only for direct SPL and MELDAVEL mapping, so delay spread does
    /// nothing here.
    /// </summary>
    private void ResetHeadroomData(DirectSPLTrigger directSPLTrigger)
    {
        var splArrayIds = GetSplArrayIds(directSPLTrigger);
        var systemArrayIdsRequireReset = new List<string>();
        if (directSPLTrigger != DirectSPLTrigger.DelaySpread)
        {
            // Only DirectSpl and MeldavelMapping reach here, so every trigger other than DirectSpl
            // maps to dswmapping.
            var tabName = directSPLTrigger == DirectSPLTrigger.DirectSpl ? "directspl" : "dswmapping";
            foreach (var systemGroupId in splArrayIds)
            {
                if (_headroomService.IsResetHeadroomRequired(tabName, systemGroupId))
                {
                    systemArrayIdsRequireReset.Add(systemGroupId);
                }
            }

            // The handle is reset before the reset request is made, so WaitOne cannot pass on an
            // earlier signal. WaitOne is called without a timeout and waits until
            // ArrayLoadComplete is set. ResetLimitIndication is called even when no array needs a
            // reset.
            _newArrayLoaderHandler.ArrayLoadComplete.Reset();
            _newArrayLoaderHandler.ResetLimitIndication(systemArrayIdsRequireReset, tabName);
            _newArrayLoaderHandler.ArrayLoadComplete.WaitOne();
        }
    }

    /// <summary>
    /// Sends spl initiate signalR event to FE.
    /// </summary>
    /// <param name="directSPLTrigger">Indicates source of request.</param>
    public void SendInitiateSplSignalR(DirectSPLTrigger directSPLTrigger)
    {
        // Repeats the array and plane checks that Notify makes, so the start message is sent only
        // when those checks pass now. Otherwise nothing is sent here, and Notify later reports the
        // failure.
        var planesSplOptionsDto = GetMapPlanes(directSPLTrigger);
        var isSplPlaneExists = _arraySystemsService.IsSplPlanesExists(planesSplOptionsDto.IncludeAudiance, planesSplOptionsDto.IncludeVirtual, planesSplOptionsDto.IncludeArchitecture);
        var splArrayIds = GetSplArrayIds(directSPLTrigger);
        var newAceArraysDto = _arraySystemsService.Get3dSplArrays(splArrayIds, "directspl");

        if (newAceArraysDto.Arrays.Count > 0 & isSplPlaneExists)
        {
            string messageType = string.Empty;

            switch (directSPLTrigger)
            {
                case DirectSPLTrigger.DirectSpl:
                    messageType = "prediction.geometry.initiatedirectspl";
                    break;
                case DirectSPLTrigger.DelaySpread:
                    messageType = "prediction.geometry.initiatedelayspread";
                    break;
                case DirectSPLTrigger.MeldavelMapping:
                    messageType = "prediction.geometry.initiatedsw2dmapping";
                    break;
            }

            var message = new FEResponseDTO(messageType, "SUCCESS", string.Empty);
            _solrozoManager.SendMessageAsync(message);
        }
    }

    /// <summary>
    /// Maps a trigger to the front end method that receives results, warnings and progress stops;
    /// any other trigger gets an empty name.
    /// </summary>
    private string GetSplResponseSignalR(DirectSPLTrigger directSPLTrigger)
    {
        string signalR = string.Empty;

        switch (directSPLTrigger)
        {
            case DirectSPLTrigger.DirectSpl:
                signalR = "prediction.geometry.directspldata";
                break;
            case DirectSPLTrigger.DelaySpread:
                signalR = "prediction.geometry.delayspreaddata";
                break;
            case DirectSPLTrigger.MeldavelMapping:
                signalR = "prediction.geometry.meldavel2dmappingdata";
                break;
        }

        return signalR;
    }

    /// <summary>
    /// Cancels the first pending entry of the given trigger only, or of any trigger when none is
    /// given. With several such requests, which one is cancelled depends on the dictionary's
    /// order. Nothing is done when no such request is pending.
    /// </summary>
    public void CancelDirectSPLRequest(DirectSPLTrigger? directSPLTrigger = null)
    {
        var rectSplRequest = _requestIds.FirstOrDefault(r => directSPLTrigger == null || r.Value.DirectSPLTrigger == directSPLTrigger);

        // On a dictionary, FirstOrDefault yields a default pair with null key and value when
        // nothing matches, which this comparison detects.
        if (!rectSplRequest.Equals(default(KeyValuePair<string, DirectSplRequest>)))
        {
            // Only the cancel is sent; the entry stays in _requestIds until OnDirectSPL receives a
            // reply for that id.
            _aceCommunicator.SendCancelOperation(rectSplRequest.Key);
            if (AppSettingsHelper.RunTimers)
            {
                _stopwatch.Stop();
            }
        }
    }

    /// <summary>
    /// Handles an ACE reply. Replies whose id is not pending are ignored, and TryRemove means a
    /// second reply for the same id is ignored too. A reply whose operation type does not match the
    /// request's trigger is dropped after removal, with no message or event.
    /// </summary>
    private void OnDirectSPL(ACEDataStructure aceDataStructure)
    {
        try
        {
            string requestId = aceDataStructure.RequestID;

            if (_requestIds.TryRemove(requestId, out var directSplRequest))
            {
                // The expected operation type is derived from the stored trigger, not from the
                // reply, so a reply is checked against what was requested.
                var operationTypeInitiateDirectSpl = AceConstantsHelper.GetOperationTypeForSpl(directSplRequest.DirectSPLTrigger);

                if (aceDataStructure.OperationType.Equals(operationTypeInitiateDirectSpl))
                {
                    var status = aceDataStructure.Status.ToString();

                    NewDirectSplAceResponse newDirectSplAce = null;

                    DirectSPLTrigger firedSignalTrigger = directSplRequest.DirectSPLTrigger;

                    // Data is parsed only on SUCCESS. For other statuses the front end gets null
                    // results with ACE's status and message, and array outputs and headroom are
                    // left untouched.
                    if (status == "SUCCESS")
                    {
                        newDirectSplAce = JsonConvert.DeserializeObject<NewDirectSplAceResponse>(aceDataStructure.Data);
                    }

                    var directSPLResponseToFe = new DirectSPLResponseToFE()
                    {
                        DirectSPLAceResponse = newDirectSplAce?.DirectSPLAceResponse,
                        SplStatistics = newDirectSplAce?.SplStatistics,
                    };

                    // The status string and ACE's message are passed through unchanged, so the
                    // front end sees the same outcome ACE reported.
                    var directSPLResponseDto = new DirectSPLResponseDTO(directSPLResponseToFe, GetSplResponseSignalR(firedSignalTrigger), status, aceDataStructure.StatusMessage);

                    _solrozoManager.SendMessageAsync(directSPLResponseDto);

                    if (AppSettingsHelper.RunTimers)
                    {
                        _stopwatch.Stop();
                        PredictionLogger.Information("*** Total time taken by (Solrozo + Ace) for direct spl is {0} ms", _stopwatch.Elapsed.TotalMilliseconds);
                    }

                    SetClearFlags(firedSignalTrigger, false);

                    if (newDirectSplAce != null)
                    {
                        ProcessLoadArraysOutput(directSplRequest, newDirectSplAce.NewLoadArraysAceOutput, status, aceDataStructure.StatusMessage);
                    }

                    // Panel-setting runs end with the acoustic-changed event under the stored
                    // action name; all other runs raise 3D post-processing.
                    if (!directSplRequest.IsPanelSetting)
                    {
                        _predictionEvents.FirePostProcessing3dSpl(this, EventArgs.Empty);
                    }
                    else
                    {
                        _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs(directSplRequest.UndoRedoActionName));
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Exceptions are only logged. If the request was already removed, it is not retried
            // and no completion event fires.
            PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
        }
    }

    /// <summary>
    /// Writes each ACE array output onto the stored array DTO with the same Id. It then publishes
    /// the whole set as a load-arrays result with an empty action name.
    /// </summary>
    private void ProcessLoadArraysOutput(DirectSplRequest directSplRequest, List<NewLoadArraysAceOutput> newLoadArraysAceOutput, string status, string statusMessage)
    {
        foreach (var newLoadArrayAceOutput in newLoadArraysAceOutput)
        {
            var arrayDto = directSplRequest.NewAceArraysDto.Arrays.Find(x =>
            {
                return x.Id == newLoadArrayAceOutput.Id;
            });
            arrayDto.AceOutput = newLoadArrayAceOutput;
        }

        var loadArrayArrayEvent = new LoadArraysResponseEventArgs
        {
            NewAceArraysDto = directSplRequest.NewAceArraysDto,
            UndoRedoActionName = string.Empty,
            Status = status,
            StatusMessage = statusMessage,
        };

        _predictionEvents.OnLoadArrayOutputReceived(this, loadArrayArrayEvent);
        // Headroom is stored under directspl, delayspread or dswmapping. This is the only place in
        // the class that uses a delayspread tab name.
        var tabName = directSplRequest.DirectSPLTrigger == DirectSPLTrigger.DirectSpl ? "directspl" : directSplRequest.DirectSPLTrigger == DirectSPLTrigger.DelaySpread ? "delayspread" : "dswmapping";
        _headroomService.UpdateHeadroomData(tabName, newLoadArraysAceOutput);
    }

    public bool GetAutoCalculateForDirectSPL()
    {
        return _directSPLService.GetAutoCalculate();
    }

    public bool GetAutoCalculateForDelaySpread()
    {
        return _delaySpreadService.GetAutoCalculate();
    }

    public bool GetAutoCalculateForMeldavel2dMapping()
    {
        return _meldavelMappingService.GetAutoCalculate();
    }

    public PlanesSPLOptionsDTO GetMapPlanesRequest()
    {
        // Returns null when the service throws; the error is logged instead of reaching the
        // caller.
        PlanesSPLOptionsDTO result = null;
        try
        {
            result = _directSPLService.GetMapPlanes();
        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
        }

        return result;
    }

    public void SetMapPlanesRequest(string body)
    {
        // Errors from the service are logged and not rethrown, so the caller gets no sign of
        // failure.
        try
        {
            _directSPLService.SetMapPlanes(body);
        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
        }
    }

    /// <summary>
    /// Same flow as SetDirectSPLSettingsRequest, but on the delay spread service and trigger. Its
    /// clear step resets no flag and no headroom.
    /// </summary>
    public void SetDelaySpradSettingsRequest(string content)
    {
        SPLSettingsDTO delaySpreadSettingsDto = JsonConvert.DeserializeObject<SPLSettingsDTO>(content);
        _delaySpreadService.SetDelaySpreadSettings(delaySpreadSettingsDto);

        if (delaySpreadSettingsDto.AutoCalculate || delaySpreadSettingsDto.TriggerSPL)
        {
            SendClearDirectSplSignalR(DirectSPLTrigger.DelaySpread);
            SendInitiateSplSignalR(DirectSPLTrigger.DelaySpread);
            TriggerDirectSPL(DirectSPLTrigger.DelaySpread, "Updated Delay Spread parameters", true);
        }
        else
        {
            _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs("Updated Delay Spread parameters"));
        }
    }

    private void SetClearFlags(DirectSPLTrigger directSPLTrigger, bool value)
    {
        switch (directSPLTrigger)
        {
            case DirectSPLTrigger.DirectSpl:
                _directSPLService.SetIsDirectSplCleared(value);
                break;

            case DirectSPLTrigger.MeldavelMapping:
                _meldavelMappingService.SetIsMeldavel2dMappingCleared(value);
                break;
        }
    }

    /// <summary>
    /// A null id list is passed for direct SPL and delay spread. MELDAVEL mapping limits the list to
    /// loudspeakers in the active MELDAVEL system group.
    /// </summary>
    private List<string> GetSplArrayIds(DirectSPLTrigger directSPLTrigger)
    {
        List<string> systemGroupArrayIds = null;

        if (directSPLTrigger == DirectSPLTrigger.MeldavelMapping)
        {
            // The active group id is read from AcousticStateSettings on each call, so the id list
            // follows whichever group is active at that moment.
            systemGroupArrayIds = _arraySystemsService.GetLoudspeakerIdsInSystemGroup(AcousticStateSettings.ActiveMeldavelSystemGroupId).ToList();
        }

        var splArrayIds = _arraySystemsService.Get3dSplArrayIds(systemGroupArrayIds);

        return splArrayIds;
    }
}

/// <summary>
/// Payload serialized to JSON for ACE. Notify fills the inherited Planes, ProjectData and Arrays,
/// and this class adds the trigger's input signal settings.
/// </summary>
public class DirectSPLData : QuickSPLData
{
    public SPLSettingsACE InputSignal { get; set; }
}
