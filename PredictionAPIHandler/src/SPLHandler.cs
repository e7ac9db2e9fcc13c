/*
 * Turns front-end SPL requests into state changes in the SPL, MELDAVEL mapping and array services.
 * It sends the resulting mapping, clear or panel messages back through _solrozoManager, and fires
 * SPL-changed or acoustic-changed events that listeners such as SplPersistencyHandler react to.
 * The MELDAVEL selection flag is kept in the MELDAVEL mapping service. It decides which mapping is
 * read, which panel name is used and which array ids get their 2D limit indication reset. Those
 * resets reload arrays through the loader and block on its ArrayLoadComplete handle until the load
 * finishes. The ray-shadowing and off-axis setters run on thread-pool tasks and log any exception
 * instead of throwing it.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using PredictionDTO.FEResponse;
using Utilities;
using VenueSynthesisService.Interfaces;

namespace PredictionAPIHandler.Handlers;

public class SPLHandler : ISPLHandler
{
    private readonly ISPLService _splService;
    private readonly IPredictionEvents _predictionEvents;
    private readonly ISolrozoManager _solrozoManager;
    private readonly IDirectSPLHandler _directSPLHandler;
    private readonly IMeldavelMappingService _meldavelMappingService;
    private readonly ISplvsDistanceHandler _splvsDistanceHandler;
    private readonly ISplPersistencyHandler _splPersistencyHandler;
    private readonly IArraySystemsService _arraySystemsService;
    private readonly INewArrayLoaderHandler _newArrayLoaderHandler;
    private readonly ISPLvsDistanceService _splvsDistanceService;
    private readonly IProbesHandler _probesHandler;
    /// <summary>
    /// Set true at the start of SetActiveModeRequest and false at its end. While it is true, the
    /// array-selection methods skip their own limit-indication reload and only wait on the loader's
    /// ArrayLoadComplete handle.
    /// </summary>
    private bool _isActiveModeChanged;

    public SPLHandler(ISPLService splService, IPredictionEvents predictionEvents, ISolrozoManager solrozoManager,
        IDirectSPLHandler directSPLHandler, IMeldavelMappingService meldavelMappingService,
        ISplvsDistanceHandler splvsDistanceHandler, ISplPersistencyHandler splPersistencyHandler,
        IArraySystemsService arraySystemsService, INewArrayLoaderHandler newArrayLoaderHandler,
        ISPLvsDistanceService splvsDistanceService, IProbesHandler probesHandler)
    {
        _splService = splService;
        _predictionEvents = predictionEvents;
        _solrozoManager = solrozoManager;
        _directSPLHandler = directSPLHandler;
        _meldavelMappingService = meldavelMappingService;
        _splvsDistanceHandler = splvsDistanceHandler;
        _splPersistencyHandler = splPersistencyHandler;
        _arraySystemsService = arraySystemsService;
        _newArrayLoaderHandler = newArrayLoaderHandler;
        _splvsDistanceService = splvsDistanceService;
        _probesHandler = probesHandler;
    }

    /// <summary>
    /// Applies a JSON mapping from the front end. When the new mode is "3D" it clears the 3D non-Q
    /// SPL, and it requests SPL-vs-distance settings if that panel is active. It then fires an SPL
    /// change over every system group array with IsClearSpl false, so SplPersistencyHandler does
    /// not clear the 2D cache for this event.
    /// </summary>
    public void SetMappingRequest(string content)
    {
        var splMapping = JsonConvert.DeserializeObject<PredictionDTO.AcousticsDTO.SPLMappingDTO>(content);

        _splService.SetMappingTransaction(splMapping);

        SendClear3DSplNonQSpl(splMapping.ActiveMode);

        SendPanelSettings(splMapping.ActivePanel);

        var eventArgs = new SPLEventArgs
        {
            Acoustic2DData = PredictionDTO.AcousticsDTO.Acoustic2DData.MoveProbePointsClearInspect2DSpl,
            IsClearSpl = false,
            SystemGroupArrayIds = _arraySystemsService.GetAllSystemGroupArrayIds(),
            IsSplActiveTabChanged = true
        };

        _predictionEvents.FireSPLChangedEvent(this, eventArgs);
    }

    /// <summary>
    /// Only the "splvsdist" panel has settings to request. Any other name, null included, does
    /// nothing.
    /// </summary>
    private void SendPanelSettings(string activePanel)
    {
        if (activePanel == "splvsdist")
        {
            _splvsDistanceHandler.GetSplvsDistanceSettingsRequest();
        }
    }

    public string GetActiveSystemGroupArrayIdRequest()
    {
        return _splService.GetActiveSystemGroupArrayId();
    }

    public PredictionDTO.AcousticsDTO.SPLMappingDTO GetMappingRequest(bool isMeldavel = false)
    {
        return _splService.GetMapping(isMeldavel);
    }

    public void SendMappingDTOToFE(PredictionDTO.AcousticsDTO.SPLMappingDTO splMappingDTO)
    {
        // The reply always carries the getmapping message name and a SUCCESS status.
        // SendMessageAsync is started without being awaited.
        var response = new SPLMappingResponseDTO(splMappingDTO, "prediction.geometry.getmapping", "SUCCESS", "");
        _solrozoManager.SendMessageAsync(response);
    }

    /// <summary>
    /// The progress bar is shown only when a recalculation will run. In 3D that is any mapped tab
    /// except coverage; in 2D it needs the MELDAVEL selection and a cleared 2D cache.
    /// </summary>
    public void ShowDirectSplProgressBar()
    {
        var isShowProgessBar = false;
        // This is the 2D default. Only the 3D branch replaces it.
        var directSplTrigger = DirectSPLTrigger.MeldavelMapping;

        if (AcousticStateSettings.ActiveMode == "3D")
        {
            if (AcousticStateSettings.Is3dMappingOn && AcousticStateSettings.ThreeDActiveTab != "coverage")
            {
                isShowProgessBar = true;
                // Any mapped 3D tab other than coverage and directspl counts as delay spread.
                directSplTrigger = AcousticStateSettings.ThreeDActiveTab ==
                                   "directspl"
                    ? DirectSPLTrigger.DirectSpl
                    : DirectSPLTrigger.DelaySpread;
            }
        }
        else if (_splPersistencyHandler.IsRecalculate2dSpl() && GetIsMeldavelSelected())
        {
            isShowProgessBar = true;
        }

        // A due recalculation alone sends nothing. The initiate signal goes out only if
        // auto-calculate is on for the chosen trigger. For example, 3D on tab directspl with
        // auto-calculate off sends no signal.
        if (isShowProgessBar)
        {
            var autoCalculate = false;
            switch (directSplTrigger)
            {
                case DirectSPLTrigger.DirectSpl: autoCalculate = _directSPLHandler.GetAutoCalculateForDirectSPL();
                    break;
                case DirectSPLTrigger.DelaySpread: autoCalculate = _directSPLHandler.GetAutoCalculateForDelaySpread();
                    break;
                case DirectSPLTrigger.MeldavelMapping: autoCalculate = _meldavelMappingService.GetAutoCalculate();
                    break;
            }

            if (autoCalculate)
            {
                _directSPLHandler.SendInitiateSplSignalR(directSplTrigger);
            }
        }
    }

    public void SendClearDirectSplSignalR()
    {
        // && binds tighter than ||, so this reads as (3D, mapped, not coverage) or (2D with MELDAVEL
        // selected), the same cases that ShowDirectSplProgressBar treats as recalculating.
        if (AcousticStateSettings.ActiveMode == "3D" &&
                       AcousticStateSettings.Is3dMappingOn && AcousticStateSettings.ThreeDActiveTab != "coverage" ||
                       AcousticStateSettings.ActiveMode == "2D" && GetIsMeldavelSelected())
        {
            var directSplTrigger = DirectSPLTrigger.MeldavelMapping;
            if (AcousticStateSettings.ActiveMode == "3D")
            {
                directSplTrigger = AcousticStateSettings.ThreeDActiveTab ==
                                   "directspl"
                    ? DirectSPLTrigger.DirectSpl
                    : DirectSPLTrigger.DelaySpread;
            }

            // This clear signal checks neither auto-calculate nor, in 2D, IsRecalculate2dSpl. So
            // it is sent in more cases than the initiate signal in ShowDirectSplProgressBar.
            _directSPLHandler.SendClearDirectSplSignalR(directSplTrigger);
        }
    }

    /// <summary>
    /// Selecting a single array leaves MELDAVEL mode and marks the MELDAVEL 2D mapping as cleared before the
    /// mapping is read, so the front end gets the non-MELDAVEL mapping.
    /// </summary>
    public void SetActiveSystemGroupArrayIdRequest(string systemGroupArrayId)
    {
        SetIsMeldavelSelected(false);
        _meldavelMappingService.SetIsMeldavel2dMappingCleared(true);

        // With no argument the mapping is read with isMeldavel false, matching the flag just
        // cleared.
        var mapping = GetMappingRequest();

        SendMappingDTOToFE(mapping);


        // Limit indication is reset for the previous MELDAVEL group and 2D array before the active id
        // changes, so the old selection is covered.
        if (!_isActiveModeChanged)
        {
            // The set is copied to a list because Reset2dLimitIndication takes a List. An empty
            // set causes no reload.
            var systemsGroupIdsTolookDes = GetSystemGroupArrayIdsToResetLimitIndication().ToList();
            Reset2dLimitIndication(systemsGroupIdsTolookDes);
        }
        else
        {
            // If ArrayLoadComplete is not signalled, this blocks the calling thread until the
            // loader signals it.
            _newArrayLoaderHandler.ArrayLoadComplete.WaitOne();
        }

        _splService.SetActiveSystemGroupArrayId(systemGroupArrayId);

        // Settings follow the 2D active tab, so an open SPL-vs-distance tab gets its settings
        // requested again for the newly active array.
        SendPanelSettings(AcousticStateSettings.TwoDActiveTab);

        var eventArgs = new SPLEventArgs
        {
            Acoustic2DData = PredictionDTO.AcousticsDTO.Acoustic2DData.Inspect2DSpl,
            IsClearSpl = false
        };

        _predictionEvents.FireSPLChangedEvent(this, eventArgs);

        // Sets both 2D flags true. Afterwards IsRecalculate2dSpl returns true, and
        // SendClear2dSplToFEIfNeeded stays silent until Reset2dSplPersistentFlags or
        // SetAllSplPersistentFlagsToDefault runs.
        _splPersistencyHandler.Set2dSplPersistentFlags();
    }

    /// <summary>
    /// Mirrors SetActiveSystemGroupArrayIdRequest, but the mapping is read with the MELDAVEL flag
    /// already set.
    /// </summary>
    public void SelectMeldavel(string meldavelSystemGroupId)
    {
        SetIsMeldavelSelected(true);
        _meldavelMappingService.SetIsMeldavel2dMappingCleared(true);

        // With true, the MELDAVEL mapping is read. The flag set above makes later
        // GetIsMeldavelSelected checks agree with it.
        var mapping = GetMappingRequest(true);
        SendCoverageAngleToFE(meldavelSystemGroupId);
        SendMappingDTOToFE(mapping);

        if (!_isActiveModeChanged)
        {
            var systemsGroupIdsTolookDes = GetSystemGroupArrayIdsToResetLimitIndication().ToList();
            Reset2dLimitIndication(systemsGroupIdsTolookDes);
        }
        else
        {
            _newArrayLoaderHandler.ArrayLoadComplete.WaitOne();
        }

        // Set after the reset so GetSystemGroupArrayIdsToResetLimitIndication still sees the
        // previous MELDAVEL group.
        AcousticStateSettings.ActiveMeldavelSystemGroupId = meldavelSystemGroupId;
        // SendPanelSettings ignores "dswmapping", so no SPL-vs-distance settings are requested
        // here.
        SendPanelSettings("dswmapping");

        var eventArgs = new SPLEventArgs
        {
            Acoustic2DData = PredictionDTO.AcousticsDTO.Acoustic2DData.Inspect2DSpl,
            IsClearSpl = false
        };

        _predictionEvents.FireSPLChangedEvent(this, eventArgs);
        // Gives the same 2D persistency state as a single-array selection.
        _splPersistencyHandler.Set2dSplPersistentFlags();
    }

    /// <summary>
    /// A set, so an array in the MELDAVEL group that is also the 2D panel array is reloaded only once.
    /// Empty ids are skipped, and the result can be empty.
    /// </summary>
    private HashSet<string> GetSystemGroupArrayIdsToResetLimitIndication()
    {
        var systemGroupArrayIds = new HashSet<string>();

        var meldavelSystemgroupId = AcousticStateSettings.ActiveMeldavelSystemGroupId;
        if (!string.IsNullOrEmpty(meldavelSystemgroupId))
        {
            var systemGroupArrayIdsInMeldavel = _arraySystemsService.GetLoudspeakerIdsInSystemGroup(meldavelSystemgroupId);
            foreach (var systemGroupArrayId in systemGroupArrayIdsInMeldavel)
            {
                systemGroupArrayIds.Add(systemGroupArrayId);
            }
        }

        // Example: a MELDAVEL group holding arrays A and B, with B also on the 2D panel, yields
        // {A, B}. With both ids empty the set is empty and no reload happens.
        var systemGroupArrayIdOn2dPanel = AcousticStateSettings.ActiveSystemGroupArrayId;
        if (!string.IsNullOrEmpty(systemGroupArrayIdOn2dPanel))
        {
            systemGroupArrayIds.Add(systemGroupArrayIdOn2dPanel);
        }        

        return systemGroupArrayIds;
    }

    private void SendCoverageAngleToFE(string meldavelSystemGroupId)
    {
    }

    /// <summary>
    /// Any mode string other than "3D", null included, takes the 2D branch. The mapping sent back
    /// is read with the current MELDAVEL flag. Entering 3D fires the mode-changed event, marks 3D
    /// for recalculation with its clear counted as sent, and resets the 2D flags. The 2D path
    /// resets the 3D flags, reloads every system group array, blocking until the load completes,
    /// and then fires a limit-indication refresh for the current selection.
    /// </summary>
    public void SetActiveModeRequest(string activeMode)
    {
        _isActiveModeChanged = true;
        _splService.SetActiveModeTransaction(activeMode);

        SendMappingDTOToFE(GetMappingRequest(GetIsMeldavelSelected()));

        if (activeMode == "3D")
        {
            _predictionEvents.FireAcousticActiveModeChangedEvent(this, null);
            // This sets _isClear3dSplSent true, so no clear3dspl message goes out after switching
            // to 3D until the 3D flags are reset or set to defaults.
            _splPersistencyHandler.Set3dSplPersistentFlags();
            _splPersistencyHandler.Reset2dSplPersistentFlags();
        }
        else
        {
            _splPersistencyHandler.Reset3dSplPersistentFlags();
            Reset2dLimitIndication(_arraySystemsService.GetAllSystemGroupArrayIds());
            Refresh2dLimitIndication();
        }

        _isActiveModeChanged = false;
    }

    /// <summary>
    /// Reloads the given arrays from local data to reset their limit indication, and blocks until
    /// the loader signals ArrayLoadComplete. Reset is called before LoadArray so that WaitOne
    /// cannot pass on a signal left over from an earlier load. An empty list neither touches the
    /// handle nor blocks.
    /// </summary>
    private void Reset2dLimitIndication(List<string> systemGroupArrayIds)
    {
        if (systemGroupArrayIds.Count > 0)
        {
            _newArrayLoaderHandler.ArrayLoadComplete.Reset();
            _newArrayLoaderHandler.LoadArray(
                _newArrayLoaderHandler.GetArraysDataFromLocal(systemGroupArrayIds),
                string.Empty,
                false,
                false);
            _newArrayLoaderHandler.ArrayLoadComplete.WaitOne();
        }
    }

    private void Refresh2dLimitIndication()
    {
        // The MELDAVEL selection wins: all loudspeakers of the MELDAVEL group are used, otherwise the single
        // active 2D array. With neither, no event fires.
        var systemGroupArrayIds = new List<string>();
        if (GetIsMeldavelSelected())
        {
            var meldavelSystemGroupId = AcousticStateSettings.ActiveMeldavelSystemGroupId;
            if (!string.IsNullOrEmpty(meldavelSystemGroupId))
            {
                systemGroupArrayIds.AddRange(
                    _arraySystemsService.GetLoudspeakerIdsInSystemGroup(meldavelSystemGroupId));
            }
        }
        else
        {
            var systemGroupArrayId = AcousticStateSettings.ActiveSystemGroupArrayId;
            if (!string.IsNullOrEmpty(systemGroupArrayId))
            {
                systemGroupArrayIds.Add(systemGroupArrayId);
            }
        }
        if (systemGroupArrayIds.Count > 0)
        {
            // The panel name is read through the same MELDAVEL flag, so a MELDAVEL selection is
            // reported with panel "dswmapping".
            _predictionEvents.FireRefreshLimitIndication(this, new LimitIndicationEventArgs
            {
                ActiveSplPanel = GetActivePanelToResetLimitIndication(),
                SystemGroupArrayIds = systemGroupArrayIds
            });
        }
    }

    /// <summary>
    /// Maps the 2D tab to the panel name used for limit indication, and passes other tabs through
    /// unchanged. For "splvsdist", the frequency type of the active array decides: 1 gives
    /// "splodfrequencyrange" and any other value gives "splodindividualfrequency".
    /// </summary>
    private string GetActivePanelToResetLimitIndication()
    {
        var activePanel = AcousticStateSettings.TwoDActiveTab;
        if (AcousticStateSettings.TwoDActiveTab == "splvsdist")
        {
            var arrayId = AcousticStateSettings.ActiveSystemGroupArrayId;
            var frequencyType = _splvsDistanceService.GetFrequencyType(arrayId);
            if (frequencyType == 1)
            { activePanel = "splodfrequencyrange"; }
            else { activePanel = "splodindividualfrequency"; }
        }
        // A MELDAVEL selection overrides any tab-derived panel name.
        if (GetIsMeldavelSelected()) { activePanel = "dswmapping"; }
        return activePanel;
    }

    /// <summary>
    /// The service hands back the event args to fire, so that event goes out last. The mapping sent
    /// back is read fresh with the current MELDAVEL flag rather than echoed from the payload, and
    /// its ActiveMode and ActivePanel drive the clear and panel-settings steps.
    /// </summary>
    public void SetIsMappedRequest(string content)
    {
        var splMapping = JsonConvert.DeserializeObject<PredictionDTO.AcousticsDTO.SPLMappingDTO>(content);

        _splService.SetIsMappedTransaction(splMapping, out var eventArgs);

        var mapping = GetMappingRequest(GetIsMeldavelSelected());

        SendClear3DSplNonQSpl(mapping.ActiveMode);

        SendPanelSettings(mapping.ActivePanel);

        SendMappingDTOToFE(mapping);

        _predictionEvents.FireSPLChangedEvent(this, eventArgs);
    }

    /// <summary>
    /// In 3D the body goes unchanged to the direct SPL handler; otherwise it goes to the MELDAVEL
    /// mapping service. If either throws, the exception is logged and swallowed and no event fires.
    /// </summary>
    public void SetMapPlanesRequest(string body)
    {
        try
        {
            if (AcousticStateSettings.ActiveMode == "3D")
            {
                _directSPLHandler.SetMapPlanesRequest(body);
            }
            else
            {
                _meldavelMappingService.SetMapPlanes(body);
            }
            // Only the undo/redo action name is set on this event.
            _predictionEvents.FireSPLChangedEvent(this, new SPLEventArgs
            {
                UndoRedoActionName = $"Updated Mapping Options",
            });
        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, $"Exception in {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
        }
    }

    public void SendMapPlanesDTOToFE(PredictionDTO.AcousticsDTO.PlanesSPLOptionsDTO planesSPLOptionsDTO)
    {
        // A null DTO still produces a reply, marked FAILURE, so the front end gets an answer in
        // both cases.
        var status = planesSPLOptionsDTO != null ? "SUCCESS" : "FAILURE";
        var response = new PlanesSPLOptionsResponseDTO(planesSPLOptionsDTO, "prediction.geometry.planessploptions",
            status, string.Empty);
        _solrozoManager.SendMessageAsync(response);
    }

    /// <summary>
    /// Runs on a thread-pool task from an async void method, so a bad payload is caught and
    /// logged here.
    /// </summary>
    public async void SetRayShadowing(string content)
    {
        await Task.Run(() =>
        {
            try
            {
                // The payload must be a JSON boolean. The action name then reads "Ray Shadowing
                // On" or "Ray Shadowing Off".
                var shadowingRays = JsonConvert.DeserializeObject<bool>(content);
                _splService.SetRayShadowing(shadowingRays);

                var status = shadowingRays ? "On" : "Off";
                _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs($"Ray Shadowing {status}"));
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
            }
        });
    }

     /// <summary>
     /// Runs on a thread-pool task and logs any exception. The array's off-axis probes are removed,
     /// with a limit-indication refresh, before the enabled flag is stored. For an array named A
     /// being disabled, the recorded action is "A : Off Axis disabled".
     /// </summary>
     public async void SetIsOffAxisEnabledRequest(string body)
    {
        await Task.Run(() =>
        {
            try
            {
                var offAxis = JsonConvert.DeserializeObject<PredictionDTO.AcousticsDTO.OffAxisDto>(body);
                _probesHandler.RemoveOffAxisProbes(offAxis.SystemGroupArrayId, refreshLimitIndication: true);

                _arraySystemsService.SetIsOffAxisEnabledTransaction(offAxis.SystemGroupArrayId, offAxis.IsOffAxisEnabled);

                _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs(GetActionNameForOffAxisEnabled(offAxis)));
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
            }
        });
    }

    /// <summary>
    /// Probes are removed by direction using the incoming IsOffAxisPositive value before that value
    /// is stored. The action name ends in "positive" or "negative". Exceptions are logged.
    /// </summary>
    public async void SetIsOffAxisPositiveRequest(string body)
    {
        await Task.Run(() =>
        {
            try
            {
                var offAxis = JsonConvert.DeserializeObject<PredictionDTO.AcousticsDTO.OffAxisDto>(body);
                _probesHandler.RemoveOffAxisProbesByDirection(offAxis.SystemGroupArrayId, offAxis.IsOffAxisPositive);

                _arraySystemsService.SetIsOffAxisPositiveTransaction(offAxis.SystemGroupArrayId, offAxis.IsOffAxisPositive);

                _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs(GetActionNameForOffAxisPositive(offAxis)));
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
            }
        });
    }
    private string GetActionNameForOffAxisEnabled(PredictionDTO.AcousticsDTO.OffAxisDto offAxis)
    {
        string name = _arraySystemsService.GetArrayNameFromId(offAxis.SystemGroupArrayId);
        string status = offAxis.IsOffAxisEnabled ? "enabled" : "disabled";
        string actionName = $"{name} : Off Axis {status}";
        return actionName;
    }
    private string GetActionNameForOffAxisPositive(PredictionDTO.AcousticsDTO.OffAxisDto offAxis)
    {
        string name = _arraySystemsService.GetArrayNameFromId(offAxis.SystemGroupArrayId);
        string direction = offAxis.IsOffAxisPositive ? "positive" : "negative";
        string actionName = $"{name} : Off Axis {direction}";
        return actionName;
    }

    /// <summary>
    /// Removes the array's off-axis probes without a limit-indication refresh and stores the angle.
    /// It then fires an SPL change scoped to that single array, with ClearInspect2DSpl,
    /// UpdateLocalDto and IsOffAxis set. An angle of 30 on array A gives the action name "A : Off
    /// Axis 30".
    /// </summary>
    public async void SetOffAxisAngle(string body)
    {
        await Task.Run(() =>
        {
            try
            {
                var offAxisData = JsonConvert.DeserializeObject<PredictionDTO.AcousticsDTO.OffAxisDto>(body);
                _probesHandler.RemoveOffAxisProbes(offAxisData.SystemGroupArrayId, refreshLimitIndication: false);
                _arraySystemsService.SetOffAxisAngleTransaction(offAxisData.SystemGroupArrayId,
                    offAxisData.OffAxisAngle);

                var actionName = GetActionNameForSetOffAxisAngle(offAxisData);
                var eventArgs = new SPLEventArgs
                {
                    Acoustic2DData = PredictionDTO.AcousticsDTO.Acoustic2DData.ClearInspect2DSpl,
                    UndoRedoActionName = actionName,
                    UpdateLocalDto = true,
                    IsOffAxis = true,
                    SystemGroupArrayIds = new List<string> { offAxisData.SystemGroupArrayId }
                };
                _predictionEvents.FireSPLChangedEvent(this, eventArgs);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
            }
        });
    }
    private string GetActionNameForSetOffAxisAngle(PredictionDTO.AcousticsDTO.OffAxisDto offAxis)
    {
        string name = _arraySystemsService.GetArrayNameFromId(offAxis.SystemGroupArrayId);
        string actionName = $"{name} : Off Axis {offAxis.OffAxisAngle.ToString()}";
        return actionName;
    }

    /// <summary>
    /// Only mode "3D" sends the clear3dnonqspl message. Any other value sends nothing.
    /// </summary>
    private void SendClear3DSplNonQSpl(string activeMode)
    {
        if (activeMode == "3D")
        {
            var response = new FEResponseDTO("prediction.geometry.clear3dnonqspl", "SUCCESS", "");
            _solrozoManager.SendMessageAsync(response);
        }
    }

    /// <summary>
    /// Every MELDAVEL check in this class reads this flag from the MELDAVEL mapping service.
    /// </summary>
    public bool GetIsMeldavelSelected()
    {
        return _meldavelMappingService.GetIsMeldavelSelected();
    }

    public void SetIsMeldavelSelected(bool value)
    {
        _meldavelMappingService.SetIsMeldavelSelected(value);
    }
}
