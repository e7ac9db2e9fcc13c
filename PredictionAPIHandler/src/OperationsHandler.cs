/*
 * Accepts cut, copy, paste, duplicate and paste-here requests from the front end and runs each in
 * two stages. A public method deserializes the JSON body if there is one. It wraps the body with a
 * new GUID and an action name in RequestQueueDataForVenue, and passes that to
 * VenueRequestQueueHandler.ProcessRequest along with the private overload of the same name. The
 * private overload casts the queue data back, calls the operations, geometry, probe and
 * special-object services, and reports results through _solrozoManager. Copy fills the operations
 * service's clipboard, which paste later reads; duplicate copies, pastes and clears it within a
 * single call.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using PredictionDTO.FEResponse;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.RequestsDTO;
using System;
using System.Reflection;
using System.Threading.Tasks;
using Utilities;
using VenueSynthesisService.Interfaces;
using Guid = System.Guid;
using AceStatus = Infrastructure.AceStatus;

namespace PredictionAPIHandler.Handlers
{
    public class OperationsHandler : IOperationsHandler
    {
        private readonly ITagsService _tagsService;
        private readonly IGeometryService _planesService;
        private readonly IOperationsService _operationsService;
        private readonly ISolrozoManager _solrozoManager;
        private readonly IPredictionEvents _predictionEvents;
        private readonly IProbesService _probesService;
        /// <summary>
        /// Finishes paste, duplicate and paste-here: it receives the pasted ThreeJs data, an action
        /// name, the event name and the queued item identifier.
        /// </summary>
        private readonly ISpecialObjectHandler _specialObjectHandler;
        public OperationsHandler(ITagsService tagsService, IOperationsService operationsService,
            IGeometryService planesService, IPredictionEvents predictionEvents, ISolrozoManager solrozoManager,
            IProbesService probesService, ISpecialObjectHandler specialObjectHandler)
        {
            _operationsService = operationsService;
            _tagsService = tagsService;
            _planesService = planesService;
            _predictionEvents = predictionEvents;
            _solrozoManager = solrozoManager;
            _probesService = probesService;
            _specialObjectHandler = specialObjectHandler;
        }
        /// <summary>
        /// Returns void, so the caller cannot await completion or see errors; any exception from
        /// deserializing or enqueuing is logged inside the Task.Run body and goes no further. A
        /// body that deserializes to null is still queued, and the private overload then throws on
        /// the null model and logs it.
        /// </summary>
        public async void CutRequest(string body, string actionName)
        {
            await Task.Run(() =>
            {
                try
                {
                    CutCopyRequestModel cutCopyRequestModel = JsonConvert.DeserializeObject<CutCopyRequestModel>(body);
                    // A fresh GUID per request keys the item for ProcessRequest; the paste paths
                    // later pass it on as _itemIdentifier.
                    string itemIdentifier = Guid.NewGuid().ToString();
                    RequestQueueDataForVenue queueData = new (cutCopyRequestModel, itemIdentifier, actionName);
                    // The Action<object> target type selects the private CutRequest(object)
                    // overload, not this public method.
                    Action<object> RequestAction = CutRequest;
                    VenueRequestQueueHandler.ProcessRequest(itemIdentifier, queueData, RequestAction);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                }
            });
        }

        /// <summary>
        /// Casts the queued data back and runs the cut in a fixed order. It hides the planes,
        /// builds the cut state, deletes blocks and planes, and sends both results to the front
        /// end. It then removes probes on those planes and fires the venue-changed event. Any
        /// exception, including a failed cast of _queueItem, is logged and skips the remaining
        /// steps.
        /// </summary>
        private void CutRequest(object data)
        {
            try
            {
                RequestQueueDataForVenue requestData = (RequestQueueDataForVenue)data;
                CutCopyRequestModel cutCopyRequestModel = (CutCopyRequestModel)requestData._queueItem;

                // Raised first, with the plane ids from the request, before any service call
                // touches them.
                _predictionEvents.FireTagsHideAndSoloStateChanged(this, new TagsObjectsHideStateEventArgs
                {
                    GeometryIds = cutCopyRequestModel.PlaneIds
                });

                // The cut state is built from the same plane and block ids before the next two
                // calls delete them.
                var state = _operationsService.CutRequest(cutCopyRequestModel.PlaneIds, cutCopyRequestModel.BlockIds);

                _operationsService.DeleteBlocks(cutCopyRequestModel.BlockIds);
                var threeJsData = _planesService.DeletePlanesTransaction(cutCopyRequestModel.PlaneIds);

                //FE WSE.
                _solrozoManager.SendMessageAsync(state);
                // Sends the plane-deletion geometry under the deleteplanes event with an empty
                // status message and request id.
                SendToSignalR(threeJsData, "prediction.geometry.deleteplanes", AceStatus.SUCCESS.ToString(), string.Empty,
                    string.Empty);
                // Probes on the cut planes are removed with the same plane ids only after the
                // front end has been sent the deletion.
                _probesService.RemoveAllProbesOnPlaneTransaction(cutCopyRequestModel.PlaneIds);

                // Fired last, with the action name given to the public CutRequest, so listeners
                // run after blocks, planes and probes are removed.
                _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(requestData._actionName));
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// Lets _tagsService update tags in the ThreeJs payload and build the response from the
        /// event name, status, message and request id, then sends that response.
        /// </summary>
        private void SendToSignalR(ThreeJs threeJSData, string eventName, string status, string statusMessage,
            string requestId)
        {
            var threeJSResponse =
                _tagsService.UpdateTagsInThreeJs(threeJSData, eventName, status, statusMessage, requestId);
            _solrozoManager.SendMessageAsync(threeJSResponse);
        }

        public async void CopyRequest(string body)
        {
            await Task.Run(() =>
            {
                try
                {
                    CutCopyRequestModel cutCopyRequestModel = JsonConvert.DeserializeObject<CutCopyRequestModel>(body);
                    string itemIdentifier = Guid.NewGuid().ToString();
                    // Copy stores an empty action name; the private CopyRequest overload never
                    // reads it.
                    RequestQueueDataForVenue queueData = new (cutCopyRequestModel, itemIdentifier, string.Empty);
                    Action<object> RequestAction = CopyRequest;
                    VenueRequestQueueHandler.ProcessRequest(itemIdentifier, queueData, RequestAction);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                }
            });
        }

        /// <summary>
        /// Puts the requested planes and blocks on the clipboard through the operations service. It
        /// then sends the resulting state, followed by the paste-points disabled state.
        /// </summary>
        private void CopyRequest(object data)
        {
            try
            {
                RequestQueueDataForVenue requestData = (RequestQueueDataForVenue)data;
                
                CutCopyRequestModel cutCopyRequestModel = (CutCopyRequestModel)requestData._queueItem;

                var state = _operationsService.CopyRequest(cutCopyRequestModel.PlaneIds, cutCopyRequestModel.BlockIds);

                //FE WSE.
                _solrozoManager.SendMessageAsync(state);
                _solrozoManager.SendMessageAsync(_operationsService.GetPastePointsStateDisabled());
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }

        public async void PasteRequest(string actionName)
        {
            await Task.Run(() =>
            {
                try
                {
                    string itemIdentifier = Guid.NewGuid().ToString();
                    // Paste has no request body, so the queued item is null and only the
                    // identifier and action name are used.
                    RequestQueueDataForVenue queueData = new (null, itemIdentifier, actionName);
                    Action<object> RequestAction = PasteRequest;
                    VenueRequestQueueHandler.ProcessRequest(itemIdentifier, queueData, RequestAction);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                }
            });
        }

        /// <summary>
        /// Reads the clipboard, replaces its blocks with the pasted ones, and hands the payload to
        /// the special object handler under the paste event with the queued identifier.
        /// </summary>
        private void PasteRequest(object data)
        {
            try
            {
                RequestQueueDataForVenue requestData = (RequestQueueDataForVenue)data;
                ThreeJs threeJS = _operationsService.GetDataFromClipboardForPaste();

                // Large pastes first send a show-loader message: 1001 planes trigger it, 1000 do
                // not.
                if (threeJS.PlaneDataCollection.Count > 1000)
                    SendShowLoaderSignalR();

                // PasteBlocks returns the block list that replaces the clipboard's blocks in the
                // payload passed on.
                threeJS.Blocks = _operationsService.PasteBlocks(threeJS.Blocks);
                _specialObjectHandler.PasteRequest(threeJS, requestData._actionName, "prediction.geometry.paste",
                    requestData._itemIdentifier);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }
        
        private void SendShowLoaderSignalR()
        {
            // Builds a SUCCESS message under the showloader event with ShowLoader set to true.
            ShowLoaderData showLoaderData = new ShowLoaderData()
            {
                ShowLoader = true
            };
            ShowLoaderStateDTO showLoaderState = new ShowLoaderStateDTO(showLoaderData,
                "prediction.geometry.showloader", "SUCCESS");
            _solrozoManager.SendMessageAsync(showLoaderState);
        }

        public async void DuplicateRequest(string body, string actionName)
        {
            await Task.Run(() =>
            {
                try
                {
                    CutCopyRequestModel cutCopyRequestModel = JsonConvert.DeserializeObject<CutCopyRequestModel>(body);
                    string itemIdentifier = Guid.NewGuid().ToString();
                    RequestQueueDataForVenue queueData = new (cutCopyRequestModel, itemIdentifier, actionName);
                    Action<object> RequestAction = DuplicateRequest;
                    VenueRequestQueueHandler.ProcessRequest(itemIdentifier, queueData, RequestAction);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                }
            });
        }

        /// <summary>
        /// Copy, clipboard read, paste and clear run back to back on one queued item, so the
        /// duplicated items replace any earlier clipboard content and are then cleared. Both paste
        /// states are sent as disabled afterwards. Unlike CopyRequest, the state returned by the
        /// copy is not sent.
        /// </summary>
        private void DuplicateRequest(object data)
        {
            try
            {
                RequestQueueDataForVenue requestData = (RequestQueueDataForVenue)data;
                CutCopyRequestModel cutCopyRequestModel = (CutCopyRequestModel)requestData._queueItem;
                
                _operationsService.CopyRequest(cutCopyRequestModel.PlaneIds, cutCopyRequestModel.BlockIds);
                // Uses GetDataFromClipboard with its out value discarded, not
                // GetDataFromClipboardForPaste as PasteRequest does, and has no large-paste loader
                // check.
                ThreeJs threeJS = _operationsService.GetDataFromClipboard(out _);
                threeJS.Blocks = _operationsService.PasteBlocks(threeJS.Blocks);
                _specialObjectHandler.PasteRequest(threeJS, requestData._actionName, "prediction.geometry.paste",
                    requestData._itemIdentifier);
                _operationsService.ClearClipboard();
                _solrozoManager.SendMessageAsync(_operationsService.GetPasteStateDisabled());
                _solrozoManager.SendMessageAsync(_operationsService.GetPastePointsStateDisabled());
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// Uses the fixed action name Paste Here Temp, which the private overload also passes to
        /// the special object handler directly.
        /// </summary>
        public async void PasteHereRequest(string body)
        {
            await Task.Run(() =>
            {
                try
                {
                    var pasteRequest = JsonConvert.DeserializeObject<PasteRequestModel>(body);
                    string itemIdentifier = Guid.NewGuid().ToString();
                    RequestQueueDataForVenue queueData = new (pasteRequest, itemIdentifier, "Paste Here Temp");
                    Action<object> RequestAction = PasteHereRequest;
                    VenueRequestQueueHandler.ProcessRequest(itemIdentifier, queueData, RequestAction);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                }
            });
        }

        private void PasteHereRequest(object data)
        {
            try
            {
                RequestQueueDataForVenue requestData = (RequestQueueDataForVenue)data;
                PasteRequestModel pasteRequest = (PasteRequestModel)requestData._queueItem;
                // PasteHereTransaction builds the pasted data from the request's GroupId; the
                // result goes out under the pastehere event rather than paste.
                ThreeJs threeJS = _operationsService.PasteHereTransaction(pasteRequest.GroupId);
                _specialObjectHandler.PasteRequest(threeJS, "Paste Here Temp", "prediction.geometry.pastehere",
                    requestData._itemIdentifier);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }
    }
}
