using Infrastructure;
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.FEResponse;
using PredictionDTO.RequestsDTO;
using PredictionMechanicalConfiguration;
using PredictionSystems;
using Utilities;
using VenueSynthesisService.Interfaces;

namespace PredictionAPIHandler.Handlers
{
    /// <summary>
    /// Handler to handle mechanics actions.
    /// </summary>
    public class MechanicsHandler : IMechanicsHandler
    {
        private readonly IMechanicsService _mechanicsService;
        private readonly ISolrozoManager _solrozoManager;
        private readonly IPredictionEvents _predictionEvents;
        private readonly IMechanicsCommonSignalR _mechanicsCommonSignalR;
        private readonly ISPLHandler _splHandler;

        /// <summary>
        /// Constructor for MechanicsHandler
        /// </summary>
        /// <param name="mechanicsService">Instance created for IMechanicsService</param>
        /// <param name="solrozoManager">Instance created for ISolrozoManager</param>
        /// <param name="predictionEvents">Instance created for IPredictionEvents</param>
        /// <param name="mechanicsCommonSignalR">Instance created for IMechanicsCommonSignalR</param>
        /// <param name="splHandler">Instance of SPLHandler.</param>
        public MechanicsHandler(IMechanicsService mechanicsService,
            ISolrozoManager solrozoManager,
            IPredictionEvents predictionEvents,
            IMechanicsCommonSignalR mechanicsCommonSignalR,
            ISPLHandler splHandler)

        {
            _mechanicsService = mechanicsService;
            _solrozoManager = solrozoManager;
            // Subscribes to static events, so this handler stays reachable from them for the life
            // of the process, and each new instance adds one more subscription.
            GlobalErrorTray.ErrorCountChanged += GlobalErrorTray__errorCountChanged;
            // Removing an array in the data access layer is forwarded straight to the error tray,
            // so its count can change and fire ErrorCountChanged back into this handler.
            VenueSynthesisDataAccess.Acoustics.Loudspeakers.ArrayLoaderDataAccess.ArrayRemoved += GlobalErrorTray.ArrayRemoved;
            _predictionEvents = predictionEvents;
            _mechanicsCommonSignalR = mechanicsCommonSignalR;
            _splHandler = splHandler;
        }

        /// <summary>
        /// Event trigger for error count changed.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event args</param>
        private void GlobalErrorTray__errorCountChanged(object? sender, EventArgs e)
        {
            // A direct cast, so an event raised with any other EventArgs type throws
            // InvalidCastException here instead of being ignored.
            var _args = (ErrorCountChangedEventArgs)e;
            UpdateErrorCount(_args.ErrorCount);
        }

        /// <summary>
        /// To get active array info
        /// </summary>
        /// <param name="systemGroupArrayId">Selected System Group array id</param>
        private void MechanicsActiveArrayInfo(string systemGroupArrayId)
        {
            ArrayPanelInfo arrayPanelInfo = _mechanicsService.GetArrayPanelInformation(systemGroupArrayId);
            // Panel info is only pushed to the screen when present, but the Meldavel flag below is
            // still updated either way.
            if (arrayPanelInfo.PanelInfo != null)
            {
                _mechanicsCommonSignalR.SendArrayPanelInfoToFE(arrayPanelInfo);
            }
            //Post-Processing...
            PostProcessingMechanicsActiveArrayInfo(arrayPanelInfo);
        }

        /// <summary>
        /// Post Processing to execute after MechanicsActiveArrayInfo.
        /// </summary>
        /// <param name="arrayPanelInfo">ArrayPanelInfo</param>
        private void PostProcessingMechanicsActiveArrayInfo(ArrayPanelInfo arrayPanelInfo)
        {
            // Runs even when PanelInfo is null, so the SPL handler's Meldavel state always follows the
            // last array asked for.
            SetMeldavelFlag(arrayPanelInfo.Configuration);
        }

        /// <summary>
        /// To set Whether Active selected Array is Meldavel or not.
        /// </summary>
        /// <param name="configuration">VFM Configuration.</param>
        private void SetMeldavelFlag(Configuration configuration)
        {
            // Any configuration other than Meldavel clears the flag.
            _splHandler.SetIsMeldavelSelected(configuration == Configuration.DistributedSubwooferArray);
        }

        /// <summary>
        /// Update suspensionpoints
        /// </summary>
        /// <param name="body">UpdateSuspensionPointsRequestModel</param>
        /// <param name="userAction">Undo/Redo action</param>
        public void UpdateSuspensionPointsRequest(string body, string userAction)
        {
            // DeserializeObject returns null for a "null" body, and the next line then throws
            // NullReferenceException; nothing here catches it.
            UpdateSuspensionPointsRequestModel? _model = JsonConvert.DeserializeObject<UpdateSuspensionPointsRequestModel>(body);
            StatusCheck.Status _isSuccess = _mechanicsService.UpdateSuspensionPointsTransaction(_model.SystemGroupArrayId, _model.SuspensionPoints);
            // On failure nothing is sent and no acoustic event fires, so the screen keeps its
            // previous state.
            if (_isSuccess.IsSuccess())
            {
                OtherDetailsResponseDTO _otherDetails = _mechanicsService.GetOtherDetails(_model.SystemGroupArrayId);
                if (_otherDetails != null)
                {
                    _solrozoManager.SendMessageAsync(_otherDetails);
                }
                // The partial view comes out of this call and is passed on to
                // PostSuspensionPointUpdate even when the DTO itself is null.
                SuspensionPointsResponseDTO _suspensionPointsResponseDTO = _mechanicsService.GetSuspensionPointsResponseDTO(_model.SystemGroupArrayId, out PartialViewUpdateDTO _partialView);
                if (_suspensionPointsResponseDTO != null)
                {
                    _solrozoManager.SendMessageAsync(_suspensionPointsResponseDTO);
                }
                // The array data update goes out after the details and suspension points messages;
                // the acoustic event fires last, once all three are queued.
                PostSuspensionPointUpdate(_model.SystemGroupArrayId, _partialView);
                //to Fire Acoustic Events
                _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs(userAction));
            }
        }

        /// <summary>
        /// Sends the updated system group array data after a suspension point update.
        /// </summary>
        /// <param name="systemGroupArrayId">System Group Array Id</param>
        /// <param name="partialView">Partial view update data</param>
        private void PostSuspensionPointUpdate(string systemGroupArrayId, PartialViewUpdateDTO partialView)
        {
            ArrayDataInfo _arrayDataInfo = _mechanicsService.GetArrayDataForIdenticalArrays(systemGroupArrayId);
            if (_arrayDataInfo != null)
            {
                // The trailing false and the empty message are passed as they stand; SUCCESS is
                // always reported, because this only runs after a successful transaction.
                var _systemGroupArrayResponse = new SystemGroupArrayResponseDTO(_arrayDataInfo, "prediction.geometry.mechanicssystemgrouparraychanged", "SUCCESS", string.Empty, partialView, false);
                _solrozoManager.SendMessageAsync(_systemGroupArrayResponse);
            }
        }

        /// <summary>
        /// Updates the error count.
        /// </summary>
        /// <param name="globalErrorCount">Global error count.</param>
        private void UpdateErrorCount(int globalErrorCount)
        {
            var _arrayError = new ErrorTrayCountResponseDTO(globalErrorCount, "prediction.geometry.globalerrortraycount", "SUCCESS", "");
            // The send is not awaited, so this method returns before the message is delivered.
            _solrozoManager.SendMessageAsync(_arrayError);
        }

        /// <summary>
        /// Get global error tray response
        /// </summary>
        /// <param name="projectId">Project Id</param>
        public void GetMechanicalErrorTrayRequest(string projectId)
        {
            var globalErrors = _mechanicsService.GetGlobalErrorTray(projectId);
            var _globalErrorTray = new ErrorTrayResponseDTO(globalErrors, "prediction.geometry.globalerrortray", "SUCCESS", "");
            _solrozoManager.SendMessageAsync(_globalErrorTray);
        }

        /// <summary>
        /// Get active array info response
        /// </summary>
        /// <param name="systemGroupArrayId">System Group Array Id</param>
        public void GetMechanicsActiveArrayInfoRequest(string systemGroupArrayId)
        {
            // Null or empty ids are ignored silently, with no reply and no change to the Meldavel flag.
            if (!string.IsNullOrEmpty(systemGroupArrayId))
            {
                MechanicsActiveArrayInfo(systemGroupArrayId);
            }
        }
    }
}
