/*
 * Reacts to active tab changes. On entering the acoustics tab it resends the mapping, starts a 3D
 * SPL snapshot when needed, and then either triggers a full SPL recalculation or hides the 2D
 * loader. On leaving that tab it resets persisted SPL flags. The handler subscribes to
 * ActiveTabChanged in its constructor and unsubscribes in its finalizer.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.FEResponse;
using System;
using System.Reflection;
using Utilities;
using VenueSynthesisService.Interfaces;

namespace PredictionAPIHandler.Handlers
{
    public class AcousticStateHandler : IAcousticStateHandler
    {
        private readonly ISPLHandler _splHandler;
        private readonly IPredictionEvents _predictionEvents;
        private readonly ISolrozoManager _solrozoManager;
        private readonly GCFSPL.Interfaces.IGCFSnapshots _gcfSnapshots;
        private readonly IArraySystemsService _arraySystemsService;
        private readonly ISignallingEvents _signallingEvents;
        private readonly ISplPersistencyHandler _splPersistencyHandler;
        /// <summary>
        /// Public so callers can record that a 2D loader is showing; this class only reads it and
        /// resets it to false after hiding the loader.
        /// </summary>
        public bool LoaderShownForAcoustic2d { get; set; }

        public AcousticStateHandler(ISPLHandler splHandler, IPredictionEvents predictionEvents, ISolrozoManager solrozoManager,
            GCFSPL.Interfaces.IGCFSnapshots gcfSnapshots, IArraySystemsService arraySystemsService,
            ISignallingEvents signallingEvents, ISplPersistencyHandler splPersistencyHandler)
        {
            _splHandler = splHandler;
            _solrozoManager = solrozoManager;
            _gcfSnapshots = gcfSnapshots;
            _predictionEvents = predictionEvents;
            _arraySystemsService = arraySystemsService;
            _signallingEvents = signallingEvents;
            _splPersistencyHandler = splPersistencyHandler;
            _predictionEvents.ActiveTabChanged += OnActiveTabChange;
        }

        /// <summary>
        /// Called on change of the Tab
        /// </summary>
        private void OnActiveTabChange(object sender, EventArgs e)
        {
            // Any exception is logged and swallowed, so it does not propagate back to whoever
            // raised the event.
            try
            {
                // Active Mode is Acoustics
                if (_solrozoManager.ActiveTabInfo.Equals("2"))
                {
                    // The mapping request depends on whether MELDAVEL is selected, and it is sent
                    // on every entry to the tab before any SPL work.
                    var mappingDto = _splHandler.GetMappingRequest(_splHandler.GetIsMeldavelSelected());
                    _splHandler.SendMappingDTOToFE(mappingDto);
                    // The progress bar and GCF snapshot happen only when persisted state says 3D
                    // SPL needs recalculating.
                    if (_splPersistencyHandler.IsRecalculate3dSpl())
                    {
                        _splHandler.ShowDirectSplProgressBar();
                        _gcfSnapshots.CreateGCFSnapshot();
                    }
                    // The remaining steps run only when the request queue holds exactly one entry.
                    // With any other count, the snapshot signal is not set and no SPL or loader
                    // step runs.
                    if (RequestQueue.GetQueueCount() == 1)
                    {
                        // Releases whatever is waiting on the GCF snapshot signal before SPL
                        // handling starts.
                        _signallingEvents.GcfSnapshotSignal.Set();
                        if (AcousticStateSettings.ActiveMode == "3D")
                        {
                            HandleSpl();
                            // Persistent 3D flags are set only after the SPL event has been fired.
                            _splPersistencyHandler.Set3dSplPersistentFlags();
                        }
                        else if (LoaderShownForAcoustic2d)
                        {
                            HideLoaderForAcoustic2d();
                            LoaderShownForAcoustic2d = false;
                        }
                    }
                }
                // Active Mode is not Acoustics
                else if (_solrozoManager.PreviousActiveTab == "2")
                {
                    ResetSplPersistentFlags();
                }
            }
            catch (Exception exception)
            {
                PredictionLogger.Error(exception,
                    $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        private void HideLoaderForAcoustic2d()
        {
            var acoustic2dLoaderApiDto = new Acoustic2dLoaderApi();
            var acoustic2dLoaderApiResponse = new Acoustic2dLoaderApiResponseDto(acoustic2dLoaderApiDto, "prediction.geometry.acoustic2dloaderapi", "SUCCESS", "");
            _solrozoManager.SendMessageAsync(acoustic2dLoaderApiResponse);
        }

        /// <summary>
        /// 3D flags are reset only in 3D mode, while 2D flags are always reset.
        /// </summary>
        private void ResetSplPersistentFlags()
        {
            if (AcousticStateSettings.ActiveMode == "3D")
            {
                _splPersistencyHandler.Reset3dSplPersistentFlags();
            }
            _splPersistencyHandler.Reset2dSplPersistentFlags();
        }

        private void HandleSpl()
        {
            // Waits up to the five-second constant for acoustic initialization. On timeout it logs
            // and carries on, so the SPL may be computed from data that is not yet ready.
            var initialized = _signallingEvents.InitializeAcousticSignal.WaitOne(PredictionConstants.FIVE_SECONDS_TIMEOUT);
            if (!initialized)
            {
                PredictionLogger.Error("The SPL you see, may be wrong as the Acoustic Data is not ready yet with the Open Project");
            }
            var systemGroupArrayIds = _arraySystemsService.GetAllSystemGroupArrayIds();
            // No event is raised when there are no arrays. The event sets IsActiveTabChanged and
            // carries no undo/redo name.
            if (systemGroupArrayIds.Count > 0)
            {
                var splEventArgs = new SPLEventArgs
                {
                    SystemGroupArrayIds = systemGroupArrayIds,
                    Acoustic2DData = Acoustic2DData.Magnitude,
                    IsClearSpl = false,
                    IsActiveTabChanged = true
                };
                _predictionEvents.FireSPLChangedEvent(this, splEventArgs);
            }
        }

        ~AcousticStateHandler()
        {
            _predictionEvents.ActiveTabChanged -= OnActiveTabChange;
        }
    }
}
