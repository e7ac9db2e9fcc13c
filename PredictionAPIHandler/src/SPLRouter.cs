/*
 * Routes SPL change events from the shared prediction events to the matching calculation handler,
 * chosen by active tab, active panel and whether the mode is 2D or 3D. The constructor subscribes
 * five handlers and the finalizer removes the same five. A 3D or MELDAVEL-mapping pass in
 * OnSPLChanged stores the ids of arrays to load in _spl3dPostProcessing. HandlePostProcessing3dSpl
 * may append ids to that state before firing PostProcessing3dSpl. OnPostProcessing3dSpl then loads
 * those arrays, or takes an undo/redo snapshot when there are none. A 2D pass instead carries its
 * leftover ids inside Spl2dPostprocessing, and OnPostProcessing2dSpl finishes it the same way.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.FEResponse;
using Utilities;
using VenueSynthesisService.Interfaces;
using System.Reflection;

namespace PredictionAPIHandler.Handlers
{
    /// <summary>
    /// Event handlers run on the thread that raises the event. OnSPLChanged can block for up to the
    /// ActiveTabSignal timeout, and RefreshLimitIndication3dSpl blocks until an array load
    /// completes.
    /// </summary>
    public class SPLRouter : ISPLRouter
    {
        #region Private Members

        /// <summary>
        /// Carries state from OnSPLChanged to OnPostProcessing3dSpl. It is replaced on each 3D or
        /// MELDAVEL-mapping pass, so a post-processing event fired later reads the most recent pass
        /// only.
        /// </summary>
        private Spl3dPostProcessing _spl3dPostProcessing;
        private readonly ISplvsDistanceHandler _splvsDistanceHandler;
        /// <summary>
        /// Source of the five subscribed events and also the target of every event this class
        /// fires.
        /// </summary>
        private readonly IPredictionEvents _predictionEvents;
        private readonly ISPLHandler _splHandler;
        private readonly IQuickSPLHandler _quickSPLHandler;
        private readonly IDirectSPLHandler _directSPLHandler;
        private readonly IProbesHandler _probesHandler;
        private readonly IAcoustic2DHandler _acoustic2DHandler;
        private readonly IAutoSplayHandler _autoSplayHandler;
        /// <summary>
        /// Loads arrays and exposes ArrayLoadComplete, which RefreshLimitIndication3dSpl resets and
        /// waits on.
        /// </summary>
        private readonly INewArrayLoaderHandler _newArrayLoaderHandler;
        /// <summary>
        /// Supplies ActiveTabInfo, which gates all routing in OnSPLChanged, and sends front-end
        /// messages.
        /// </summary>
        private readonly ISolrozoManager _solrozoManager;
        private readonly IArraySystemsService _arraySystemsService;
        private readonly INewArrayLoaderService _newArrayLoaderService;
        private readonly INewArrayLoaderCommonService _newArrayLoaderCommonService;
        private readonly ISplPersistencyHandler _splPersistencyHandler;
        private readonly IHeadroomService _headroomService;
        /// <summary>
        /// Provides ActiveTabSignal, which OnSPLChanged waits on before routing anything.
        /// </summary>
        private readonly ISignallingEvents _signallingEvents;

        public SPLRouter(IPredictionEvents predictionEvents, ISplvsDistanceHandler splvsDistanceHandler, ISPLHandler splHandler, IQuickSPLHandler quickSPLHandler, IDirectSPLHandler directSPLHandler, IProbesHandler probesHandler, IAcoustic2DHandler acoustic2DHandler, IAutoSplayHandler autoSplayHandler, INewArrayLoaderHandler newArrayLoaderHandler, ISolrozoManager solrozoManager, IArraySystemsService arraySystemsService, INewArrayLoaderService newArrayLoaderService, INewArrayLoaderCommonService newArrayLoaderCommonService, ISplPersistencyHandler splPersistencyHandler, IHeadroomService headroomService, ISignallingEvents signallingEvents)
        {
            _predictionEvents = predictionEvents;
            _splvsDistanceHandler = splvsDistanceHandler;
            _quickSPLHandler = quickSPLHandler;
            _directSPLHandler = directSPLHandler;
            _probesHandler = probesHandler;
            _acoustic2DHandler = acoustic2DHandler;
            _autoSplayHandler = autoSplayHandler;
            _splHandler = splHandler;
            _newArrayLoaderHandler = newArrayLoaderHandler;
            _solrozoManager = solrozoManager;
            _arraySystemsService = arraySystemsService;
            _newArrayLoaderService = newArrayLoaderService;
            _newArrayLoaderCommonService = newArrayLoaderCommonService;
            _splPersistencyHandler = splPersistencyHandler;
            _headroomService = headroomService;
            _signallingEvents = signallingEvents;

            // These five subscriptions are removed as the same set in the finalizer, so a new
            // handler must be added to both places. Creating a second instance on the same events
            // object makes every change be handled twice.
            _predictionEvents.SPLChanged += OnSPLChanged;
            _predictionEvents.TwoDPlanesChanged += OnTwoDPlanesChanged;
            _predictionEvents.PostProcessing2dSpl += OnPostProcessing2dSpl;
            _predictionEvents.PostProcessing3dSpl += OnPostProcessing3dSpl;
            _predictionEvents.SystemGroupDeleted += OnSystemGroupDeleted;
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// After a group is deleted, both active ids are cleared before ClearMeldavelMapping runs. That
        /// method then sees an empty MELDAVEL group id and resets no headroom data.
        /// </summary>
        private void OnSystemGroupDeleted(object sender, EventArgs e)
        {
            AcousticStateSettings.ActiveSystemGroupArrayId = null;
            AcousticStateSettings.ActiveMeldavelSystemGroupId = null;
            ClearMeldavelMapping();
        }

        /// <summary>
        /// Reads whatever the latest 3D or MELDAVEL-mapping pass stored, including any ids
        /// HandlePostProcessing3dSpl appended. The reload flag and action name come from that
        /// pass's SPLEventArgs.
        /// </summary>
        private void OnPostProcessing3dSpl(object sender, EventArgs e)
        {
            HandleLoadArray(_spl3dPostProcessing.LoadArrayIds, _spl3dPostProcessing.SplEventArgs.ReloadProperties, _spl3dPostProcessing.SplEventArgs.UndoRedoActionName);
        }

        private void OnPostProcessing2dSpl(object sender, EventArgs e)
        {
            // Reached both from the shared event and from direct calls in OnTwoDPlanesChanged, and
            // both pass Spl2dPostprocessingEventArgs. A missing postprocessing object and an empty
            // id list end the same way: only a snapshot.
            var args = e as Spl2dPostprocessingEventArgs;

            if (args.Spl2DPostprocessing != null)
            {
                var loadArraysIds = args.Spl2DPostprocessing.SystemGroupArrayIds;
                if (loadArraysIds.Any())
                {
                    // DTOs must be refreshed first, because HandleLoadArray reads array data from
                    // the local collection.
                    UpdateLocalArrayDto(loadArraysIds, args.Spl2DPostprocessing.UpdateLocalDto);
                    // Properties are never reloaded on the 2D path, unlike the 3D path, which
                    // takes the flag from the original SPLEventArgs.
                    HandleLoadArray(loadArraysIds, false, args.UserAction);
                }
                else
                {
                    CreateSnapshot(args.UserAction);
                }
            }
            else
            {
                CreateSnapshot(args.UserAction);
            }
        }

        private void OnTwoDPlanesChanged(object sender, EventArgs e)
        {
            var eventData = e as TwoDPlanesEventArgs;
            // Tabs other than the three named fall through to 2D post-processing with the event's
            // own postprocessing data.
            switch (eventData.ActiveTab)
            {
                case "splvsdist":
                    // Auto-splay points are sent before the SPL-vs-distance trigger, and both use
                    // the same array id.
                    _autoSplayHandler.SendAutoSplayPoints(eventData.SystemGroupArrayId);
                    _splvsDistanceHandler.TriggerSplvsDistance(eventData.SystemGroupArrayId, new SPLEventArgs { Acoustic2DData = eventData.Acoustic2DData, UndoRedoActionName = eventData.ActionName }, eventData.Spl2DPostprocessing);
                    break;
                case "measurement":

                    // On-axis measurement sends probes and hands the postprocessing data to the
                    // probes handler. Off-axis skips the probes and goes straight to
                    // post-processing.
                    if (!eventData.IsOffAxis)
                    {
                        _probesHandler.SendProbesAndTriggerMeasurementMode(eventData.SystemGroupArrayId, new SPLEventArgs { Acoustic2DData = eventData.Acoustic2DData, UndoRedoActionName = eventData.ActionName, IsSplActiveTabChanged = eventData.IsSplActiveTabChanged }, eventData.Spl2DPostprocessing);
                    }
                    else
                    {
                        OnPostProcessing2dSpl(this, new Spl2dPostprocessingEventArgs { Spl2DPostprocessing = eventData.Spl2DPostprocessing, UserAction = eventData.ActionName });
                    }
                    break;

                case "autosplay":
                    // Points are resent only for SPL_SPREAD data or after the SPL tab changed,
                    // while post-processing runs in every case.
                    if (eventData.Acoustic2DData == Acoustic2DData.SPL_SPREAD || eventData.IsSplActiveTabChanged)
                    {
                        _autoSplayHandler.SendAutoSplayPoints(eventData.SystemGroupArrayId);
                    }
                    OnPostProcessing2dSpl(this, new Spl2dPostprocessingEventArgs { Spl2DPostprocessing = eventData.Spl2DPostprocessing, UserAction = eventData.ActionName });
                    break;
                default:
                    OnPostProcessing2dSpl(this, new Spl2dPostprocessingEventArgs { Spl2DPostprocessing = eventData.Spl2DPostprocessing, UserAction = eventData.ActionName });
                    break;
            }
        }

        /// <summary>
        /// Handles the SPLChanged event.
        /// </summary>
        private void OnSPLChanged(object? sender, EventArgs e)
        {
            // The ids and update flag are declared outside the try so the catch block can still
            // refresh the local DTOs for them.
            var args = e as SPLEventArgs;
            List<string> systemGroupArrayIds = args.SystemGroupArrayIds;
            bool updateLocalDto = args.UpdateLocalDto;

            try
            {
                // Waits at most PredictionConstants.FIVE_SECONDS_TIMEOUT. On timeout the change is
                // logged and dropped, with no DTO update and no snapshot.
                if (!_signallingEvents.ActiveTabSignal.WaitOne(PredictionConstants.FIVE_SECONDS_TIMEOUT))
                {
                    PredictionLogger.Error("Timeout while waiting for ActiveTabSignal in " + MethodBase.GetCurrentMethod()?.Name);
                    return;
                }

                // While the delay optimizer is active the change is ignored entirely, including
                // the local DTO update.
                if (!AcousticStateSettings.IsDelayOptimizer)
                {

                    string undoRedoActionName = args.UndoRedoActionName;

                    // Routing happens only when ActiveTabInfo is "2". Any other value only
                    // refreshes the local DTOs in the else branch.
                    if (_solrozoManager.ActiveTabInfo == "2")
                    {
                        // Panel and mode both come from one mapping request, built with the
                        // current MELDAVEL-selected flag.
                        var mappingRequest = _splHandler.GetMappingRequest(_splHandler.GetIsMeldavelSelected());
                        string activePanel = mappingRequest.ActivePanel;
                        string activeMode = mappingRequest.ActiveMode;

                        List<string> arraysInMeldavel = null;
                        List<string> unmutedAndUnhiddenArrayIds = null;
                        List<string> mutedOrHiddenArrayIds = null;
                        List<string> subwooferArrayIds = null;
                        List<string> hiddenArrayIds = null;

                        // The id lists are filled only for 3D or 2D MELDAVEL mapping and stay null
                        // otherwise. Later uses of them must stay inside these same conditions.
                        if (activeMode == "3D" || (activeMode == "2D" && activePanel == "dswmapping"))
                        {
                            // With no active MELDAVEL group the list is empty. Then, on the 2D
                            // MELDAVEL mapping panel, any non-empty change list matches nothing
                            // and only a snapshot is taken.
                            arraysInMeldavel = !string.IsNullOrEmpty(AcousticStateSettings.ActiveMeldavelSystemGroupId) ? _arraySystemsService.GetLoudspeakerIdsInSystemGroup(AcousticStateSettings.ActiveMeldavelSystemGroupId) : new List<string>();
                            // Clears old SPL and shows progress, along with the DTO update it may
                            // do, before any calculation is triggered below.
                            ShowProgressBarForSpls(args, systemGroupArrayIds, updateLocalDto, activePanel, activeMode, arraysInMeldavel);

                            unmutedAndUnhiddenArrayIds = _arraySystemsService.GetUnmutedAndUnhiddenArrayIds(systemGroupArrayIds);
                            mutedOrHiddenArrayIds = _arraySystemsService.GetMutedOrHiddenArrayIds(systemGroupArrayIds);
                            subwooferArrayIds = _arraySystemsService.GetSubwooferArrayIds(systemGroupArrayIds);
                            hiddenArrayIds = _arraySystemsService.GetHiddenArrayIds(systemGroupArrayIds);

                            // Only hidden ids are removed, so muted arrays are still announced.
                            // Example: changed {A,B,C} with B hidden fires InitiateSPL for {A,C}.
                            HandleInitiateQuickSpl(systemGroupArrayIds.Except(hiddenArrayIds));
                            IEnumerable<string> loadArrayIds = null;

                            // loadArrayIds names the arrays that HandleLoadArray loads once
                            // PostProcessing3dSpl fires. Unmuted ids may be appended to it later
                            // by HandlePostProcessing3dSpl.
                            switch (activePanel)
                            {
                                case "quickspl":
                                    loadArrayIds = hiddenArrayIds;
                                    break;
                                case "coverage":
                                    // The HashSet drops ids found in both lists. Example:
                                    // muted-or-hidden {A,B} and subwoofers {B,D} give {A,B,D}.
                                    var mergedSet = new HashSet<string>(mutedOrHiddenArrayIds);
                                    mergedSet.UnionWith(subwooferArrayIds);
                                    loadArrayIds = mergedSet;
                                    break;
                                case "directspl":
                                case "delayspread":
                                case "dswmapping":
                                    loadArrayIds = mutedOrHiddenArrayIds;
                                    break;
                            }

                            // This must be set before HandlePostProcessing3dSpl can run below,
                            // because that method appends to LoadArrayIds of this object.
                            _spl3dPostProcessing = new Spl3dPostProcessing { LoadArrayIds = loadArrayIds, SplEventArgs = args };
                        }

                        if (activeMode == "2D")
                        {
                            if (activePanel == "dswmapping")
                            {
                                // None of the changed arrays belong to the active MELDAVEL group, so
                                // there is nothing to recalculate and only a snapshot is taken. An
                                // empty change list still goes on to recalculate.
                                if (systemGroupArrayIds.Count > 0 && !systemGroupArrayIds.Any(x => arraysInMeldavel.Contains(x)))
                                {
                                    CreateSnapshot(undoRedoActionName) ;
                                    return;
                                }

                                // With auto-calculate on, the direct SPL handler computes the
                                // mapping. With it off, the unmuted and unhidden arrays are
                                // appended to the load list and post-processing fires at once.
                                if (!SendMeldavelMappingData(undoRedoActionName))
                                {
                                    HandlePostProcessing3dSpl(unmutedAndUnhiddenArrayIds);
                                }
                            }
                            else
                            {
                                // Any 2D panel other than MELDAVEL mapping clears the 2D MELDAVEL overlay.
                                ClearMeldavelMapping();
                                // The active 2D array decides between a snapshot and a 2D
                                // calculation.
                                string activeSystemGroupArrayId = _splHandler.GetActiveSystemGroupArrayIdRequest();

                                // With no active array nothing further happens, not even a
                                // snapshot.
                                if (activeSystemGroupArrayId != null)
                                {
                                    // Example: changed {A,B} with active C only refreshes DTOs and
                                    // snapshots. Changed {A,C} with active C calculates C and
                                    // hands {A} on as post-processing ids. An empty list also
                                    // calculates.
                                    if (systemGroupArrayIds.Count > 0 && !systemGroupArrayIds.Contains(activeSystemGroupArrayId))
                                    {
                                        UpdateLocalArrayDto(systemGroupArrayIds, updateLocalDto);
                                        CreateSnapshot(undoRedoActionName);
                                    }
                                    else
                                    {
                                        // Only the active array's DTO is refreshed now. The
                                        // remaining ids travel in spl2dPostprocessing with the
                                        // same flag and are refreshed in OnPostProcessing2dSpl.
                                        UpdateLocalArrayDto(new List<string> { activeSystemGroupArrayId }, updateLocalDto);
                                        var spl2dPostprocessing = new Spl2dPostprocessing { SystemGroupArrayIds = systemGroupArrayIds.Except(new List<string> { activeSystemGroupArrayId }), UpdateLocalDto = updateLocalDto };
                                        _acoustic2DHandler.TriggerAcoustic2D(activeSystemGroupArrayId, activePanel, args, spl2dPostprocessing);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // In 3D the persistence handler decides whether to recalculate.
                            // Otherwise only limit indication is refreshed.
                            if (_splPersistencyHandler.IsRecalculate3dSpl())
                            {
                                switch (activePanel)
                                {
                                    case "coverage":
                                    case "quickspl":
                                        // Coverage and quickspl share the quick SPL trigger, which
                                        // is told which panel is active.
                                        _quickSPLHandler.TriggerQuickSPL(args, activePanel);
                                        break;
                                    case "directspl":
                                        if (!SendDirectSplData(undoRedoActionName))
                                            HandleDirectSplWhenAutoCalculateNotChecked(activePanel, unmutedAndUnhiddenArrayIds, args.IsArrayAddOrDuplicate);
                                        break;
                                    case "delayspread":
                                        if (!SendDelaySpreadData(undoRedoActionName))
                                            HandleDirectSplWhenAutoCalculateNotChecked(activePanel, unmutedAndUnhiddenArrayIds, args.IsArrayAddOrDuplicate);
                                        break;
                                }
                            }
                            else
                            {
                                switch (activePanel)
                                {
                                    case "directspl":
                                        bool autoCalculateDirectSpl = _directSPLHandler.GetAutoCalculateForDirectSPL();
                                        // Without auto-calculate, the arrays are reloaded to
                                        // refresh limit indication before the event below fires.
                                        // This call blocks until that load completes.
                                        if (!autoCalculateDirectSpl)
                                            RefreshLimitIndication3dSpl(unmutedAndUnhiddenArrayIds);
                                        break;
                                    case "delayspread":
                                        bool autoCalculateDelaySpread = _directSPLHandler.GetAutoCalculateForDelaySpread();
                                        if (!autoCalculateDelaySpread)
                                            RefreshLimitIndication3dSpl(unmutedAndUnhiddenArrayIds);
                                        break;
                                    case "coverage":
                                        // Coverage limit indication is reported under the quickspl
                                        // panel name.
                                        activePanel = "quickspl";
                                        break;
                                    case "quickspl":
                                        break;
                                }
                                // Fires for every panel in this branch, after any blocking reload
                                // above has finished.
                                _predictionEvents.FireRefreshLimitIndication(this, new LimitIndicationEventArgs { ActiveSplPanel = activePanel, SystemGroupArrayIds = unmutedAndUnhiddenArrayIds });
                            }
                        }
                    }
                    else
                    {
                        // For tabs other than "2", only the local DTOs are refreshed, and only
                        // when requested.
                        UpdateLocalArrayDto(systemGroupArrayIds, updateLocalDto);
                    }
                }
            }
            catch (Exception ex)
            {
                // Even on failure the DTOs are refreshed so local data follows the change. The
                // exception is then logged and not rethrown.
                UpdateLocalArrayDto(systemGroupArrayIds, updateLocalDto);
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// Used when direct SPL or delay spread auto-calculate is off. It resets headroom for the
        /// panel, then appends arrays to the load list and fires post-processing.
        /// </summary>
        private void HandleDirectSplWhenAutoCalculateNotChecked(string activeTab, IEnumerable<string> unmutedAndUnhiddenArrayIds, bool isArrayAddOrDuplicate)
        {
            _headroomService.ResetHeadroomData(activeTab, unmutedAndUnhiddenArrayIds);
            if (isArrayAddOrDuplicate)  //Special Arrays does not load because mute or hide property is 'Yes'.
            {
                // On add or duplicate the list is replaced by the service's full 3D SPL id list.
                // This happens after the headroom reset, which used the narrower list.
                unmutedAndUnhiddenArrayIds = _arraySystemsService.Get3dSplArrayIds();
            }
            HandlePostProcessing3dSpl(unmutedAndUnhiddenArrayIds);
        }

        /// <summary>
        /// Acts in 3D, and in 2D only on the MELDAVEL mapping panel. Any other 2D panel does
        /// nothing here.
        /// </summary>
        private void ShowProgressBarForSpls(SPLEventArgs splEventArgs, List<string> systemGroupArrayIds, bool updateLocalDto, string activeTab, string activeMode, List<string> arraysInMeldavel)
        {
            if (activeMode == "3D")
            {
                if (_splPersistencyHandler.IsRecalculate3dSpl())
                {
                    UpdateLocalArrayDto(systemGroupArrayIds, updateLocalDto);
                    // A pure tab change neither clears SPL nor shows progress.
                    if (!splEventArgs.IsActiveTabChanged)
                    {
                        ClearSplAndInitiateProgressBar();
                    }
                }
            }
            else if (activeTab == "dswmapping")
            {
                // On MELDAVEL mapping, the DTOs refreshed are the group's arrays, not the changed
                // ids.
                UpdateLocalArrayDto(arraysInMeldavel, updateLocalDto);

                // Uses the same membership test as the snapshot-only check in OnSPLChanged.
                // Progress therefore shows exactly when that pass goes on to recalculate.
                if (_splPersistencyHandler.IsRecalculate2dSpl() && IsMeldavelChanged(systemGroupArrayIds, arraysInMeldavel))
                {
                    ClearSplAndInitiateProgressBar();
                }
            }
        }

        /// <summary>
        /// Returns false only when the change list is non-empty and contains no MELDAVEL array. An empty
        /// list counts as changed.
        /// </summary>
        private bool IsMeldavelChanged(List<string> systemGroupArrayIds, List<string> arraysInMeldavel)
        {
            bool isMeldavelChanged = true;
            if (systemGroupArrayIds.Count > 0 && !systemGroupArrayIds.Any(x => arraysInMeldavel.Contains(x)))
            {
                isMeldavelChanged = false;
            }
            return isMeldavelChanged;
        }

        private void ClearSplAndInitiateProgressBar()
        {
            // The clear signal goes first, so the old direct SPL result is removed before the
            // progress bar appears.
            _splHandler.SendClearDirectSplSignalR();
            _splHandler.ShowDirectSplProgressBar();
        }

        private void RefreshLimitIndication3dSpl(IEnumerable<string> systemGroupArrayIds)
        {
            if (systemGroupArrayIds.Any()) //Refresh limit indication call 
            {
                // Resetting before post-processing fires keeps WaitOne from returning on an
                // earlier signal. WaitOne has no timeout, and empty input returns at once without
                // firing.
                _newArrayLoaderHandler.ArrayLoadComplete.Reset();
                HandlePostProcessing3dSpl(systemGroupArrayIds);
                _newArrayLoaderHandler.ArrayLoadComplete.WaitOne();
            }
        }

        private void HandleInitiateQuickSpl(IEnumerable<string> unhiddenArrayIds)
        {
            // No InitiateSPL event is fired for an empty set.
            if (unhiddenArrayIds.Any())
            {
                var eventArgs = new InitiateSPLEventArgs()
                {
                    SystemGroupArrayIds = unhiddenArrayIds
                };

                _predictionEvents.FireInitiateSPLEvent(this, eventArgs);
            }
        }

        private void HandlePostProcessing3dSpl(IEnumerable<string> unMutedArrayIds)
        {
            if (unMutedArrayIds.Any())
            {
                // Appends rather than replaces, and Concat keeps duplicates. Example: stored {A}
                // plus {A,C} yields A, A, C.
                _spl3dPostProcessing.LoadArrayIds = _spl3dPostProcessing.LoadArrayIds.Concat(unMutedArrayIds);
            }
            // Fires even when nothing was appended, so OnPostProcessing3dSpl still loads the
            // stored ids or takes a snapshot.
            _predictionEvents.FirePostProcessing3dSpl(this, EventArgs.Empty);
        }

        private void UpdateLocalArrayDto(IEnumerable<string> systemGroupArrayIds, bool updateLocalDto)
        {
            if (updateLocalDto)
            {
                // Rebuilds load input for the given ids and writes it into the local collection
                // that HandleLoadArray later reads.
                var arraysData = _newArrayLoaderCommonService.GetInputForLoadArray(systemGroupArrayIds);
                _newArrayLoaderService.UpdateLocalArrayDTOCollection(arraysData);
            }
        }

        private void CreateSnapshot(string undoRedoActionName)
        {
            // A null or empty action name produces no snapshot.
            if (!string.IsNullOrEmpty(undoRedoActionName))
            {
                _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs(undoRedoActionName));
            }
        }

        private void HandleLoadArray(IEnumerable<string> loadArrayIds, bool reloadProperties, string actionName)
        {
            // Loading and snapshot are alternatives. When arrays are loaded, the action name goes
            // to LoadArray instead.
            if (loadArrayIds.Any())
            {
                // Data comes from the local collection, so it reflects the most recent
                // UpdateLocalArrayDto.
                var arraysData = _newArrayLoaderService.GetArraysDataFromLocal(loadArrayIds);
                _newArrayLoaderHandler.LoadArray(arraysData, actionName, reloadProperties, false);
            }
            else
            {
                CreateSnapshot(actionName);
            }
        }

        private void ClearMeldavelMapping()
        {
            var feMessage = new FEResponseDTO("prediction.geometry.cleardsw2dmapping", "SUCCESS");
            // The clear message is sent on every call, even with no active group. The async send
            // is not awaited, so the headroom reset runs without waiting for it.
            _solrozoManager.SendMessageAsync(feMessage);

            // Headroom is reset only when an active group exists and has loudspeakers.
            if (!string.IsNullOrEmpty(AcousticStateSettings.ActiveMeldavelSystemGroupId))
            {
                var arraysInMeldavel = _arraySystemsService.GetLoudspeakerIdsInSystemGroup(AcousticStateSettings.ActiveMeldavelSystemGroupId);
                if (arraysInMeldavel.Any())
                {
                    _headroomService.ResetHeadroomData("dswmapping", arraysInMeldavel);
                }
            }
        }

        /// <summary>
        /// All three Send methods follow one pattern. They trigger direct SPL with the panel's
        /// trigger type only when that panel's auto-calculate flag is set, and return the flag so
        /// the caller can fall back to loading arrays.
        /// </summary>
        private bool SendDelaySpreadData(string undoRedoActionName)
        {
            bool autoCalculateDelaySpread = _directSPLHandler.GetAutoCalculateForDelaySpread();
            if (autoCalculateDelaySpread)
            {
                _directSPLHandler.TriggerDirectSPL(DirectSPLTrigger.DelaySpread, undoRedoActionName, false);
            }
            return autoCalculateDelaySpread;
        }

        /// <summary>
        /// Same pattern as SendDelaySpreadData, using the direct SPL flag and trigger.
        /// </summary>
        private bool SendDirectSplData(string undoRedoActionName)
        {
            bool autoCalculateDirectSpl = _directSPLHandler.GetAutoCalculateForDirectSPL();
            if (autoCalculateDirectSpl)
            {
                _directSPLHandler.TriggerDirectSPL(DirectSPLTrigger.DirectSpl, undoRedoActionName, false);
            }
            return autoCalculateDirectSpl;
        }

        /// <summary>
        /// Same pattern, using the MELDAVEL 2D mapping flag and trigger.
        /// </summary>
        private bool SendMeldavelMappingData(string undoRedoActionName)
        {
            bool autoCalculateMeldavelMapping = _directSPLHandler.GetAutoCalculateForMeldavel2dMapping();
            if (autoCalculateMeldavelMapping)
            {
                _directSPLHandler.TriggerDirectSPL(DirectSPLTrigger.MeldavelMapping, undoRedoActionName, false);
            }
            return autoCalculateMeldavelMapping;
        }

        /// <summary>
        /// Detaches the same five handlers the constructor attached.
        /// </summary>
        ~SPLRouter()
        {
            _predictionEvents.SPLChanged -= OnSPLChanged;
            _predictionEvents.TwoDPlanesChanged -= OnTwoDPlanesChanged;
            _predictionEvents.PostProcessing2dSpl -= OnPostProcessing2dSpl;
            _predictionEvents.PostProcessing3dSpl -= OnPostProcessing3dSpl;
            _predictionEvents.SystemGroupDeleted -= OnSystemGroupDeleted;
        }
        #endregion
    }

    /// <summary>
    /// Mutable holder shared between OnSPLChanged, HandlePostProcessing3dSpl and
    /// OnPostProcessing3dSpl.
    /// </summary>
    public class Spl3dPostProcessing
    {
        /// <summary>
        /// Replaced with a Concat result when ids are appended, so it can be a deferred sequence
        /// over the earlier set.
        /// </summary>
        public IEnumerable<string> LoadArrayIds { get; set; }
        /// <summary>
        /// Source of the reload flag and undo/redo action name used when the arrays are loaded.
        /// </summary>
        public SPLEventArgs SplEventArgs { get; set; }
    }
}
