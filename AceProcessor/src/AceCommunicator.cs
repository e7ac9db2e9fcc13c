/*
 * Builds JSON request envelopes for the native ACE engine and sends them through an IAceDllImport
 * wrapper. It then routes the engine's asynchronous responses back to per-request callbacks keyed
 * by request ID. RegisterCallback has to run first, so that the engine's response and log
 * callbacks point at this instance. Each public Load, Validate or Send method sets an operation
 * type and a header, and WrapAndSendRequest checks RequestQueue, stores the callback and hands the
 * payload to the engine. OnACEResponse removes the stored callback, delivers the response unless
 * the queue marks the request processed, dropped or curbed, and advances the queue.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;
using Utilities;

namespace AceProcessor
{
    public class AceCommunicator : IAceCommunicator
    {
        /// <summary>
        /// Prefix put in front of every log message that comes from the engine in OnLogFromACE.
        /// </summary>
        private const string MODULE_NAME = "ACE: ";
        /// <summary>
        /// Null until RegisterCallback runs; OnLogFromACE checks for null before invoking it on an
        /// ACE_ERR_EXCEPTION log.
        /// </summary>
        private Action ExceptionCallback;
        /// <summary>
        /// One stopwatch for all requests. WrapAndSendRequest restarts it and OnACEResponse stops,
        /// logs and resets it, both only when AppSettingsHelper.RunTimers is true. With several
        /// requests in flight, the logged time runs from the latest send to the next response.
        /// </summary>
        private Stopwatch _stopwatch = new Stopwatch();
        /// <summary>
        /// Every call into the native engine goes through this instance.
        /// </summary>
        private IAceDllImport aceDll = new AceDllImport();
        /// <summary>
        /// Maps a request ID to the caller's callback. SendRequest overwrites any earlier entry
        /// with the same ID, and OnACEResponse takes it out with TryRemove, so each stored callback
        /// is invoked at most once.
        /// </summary>
        private ConcurrentDictionary<string, Action<ACEDataStructure>> RequestCallbackCollection = new ConcurrentDictionary<string, Action<ACEDataStructure>>();

        /// <summary>
        /// Register ACE callback functions
        /// </summary>
        /// <param name="OnProgressCallback">Progress callback</param>
        /// <param name="exceptionCallback"></param>
        /// <param name="optimalThreadCount">Optimal thread count for OpenMP</param>
        public void RegisterCallback(Action<int> OnProgressCallback, Action exceptionCallback, int optimalThreadCount = 0)
        {
            // Stored before registering with the engine, so an exception log that arrives once
            // registration is done can reach the handler.
            ExceptionCallback = exceptionCallback;

            // Zero or a negative count skips the OpenMP setup call; only positive counts are
            // passed to the engine.
            if (optimalThreadCount > 0)
            {
                aceDll.InitializeOpenMP(optimalThreadCount);
            }

            // Response and log callbacks are this instance's handlers, while the progress callback
            // is handed to the engine unwrapped.
            aceDll.RegisterCallbacks(OnACEResponse, OnLogFromACE, OnProgressCallback);
        }

        /// <summary>
        /// Loads Venue
        /// </summary>
        /// <param name="fileName">fileName</param>
        /// <param name="fileContent">geometry content</param>
        /// <param name="requestId">requestId</param>
        /// <param name="callback">callback</param>
        public void LoadVenue(string fileName, string fileContent,string requestId,Action<ACEDataStructure> callback)
        {
            try
            {
                // The serialized Geo2D object carries the file name and content with fixed grid
                // defaults. It becomes the jsondata, not the raw file content.
                var geo2D = new Geo2D(fileName, fileContent);
                var geom2d = JsonConvert.SerializeObject(geo2D);
                // The "Import" operation type also makes LogData log only the payload length
                // instead of the full payload.
                var aceDataStructure = new ACEDataStructure()
                {
                    RequestID = requestId,
                    OperationType = "Import",
                };

                // The header "ImportGeometry" differs from the operation type "Import"; the engine
                // receives both, one inside the payload and one as a separate argument.
                WrapAndSendRequest(aceDataStructure, geom2d, "ImportGeometry", callback);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so the caller's callback is never invoked
                // for a request that fails before sending. Every public method follows this
                // pattern.
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// Loads Array
        /// </summary>
        /// <param name="arrayData">array data</param>
        /// <param name="requestId">requestId</param>
        /// <param name="callback">callback</param>
        public void LoadArray(string arrayData, string requestId,Action<ACEDataStructure> callback)
        {
            try
            {
                // The array data goes into the envelope unchanged, so it must already be a JSON
                // value.
                var aceDataStructure = new ACEDataStructure()
                {
                    RequestID = requestId,
                    OperationType = "LoadNewArrays",
                };

                WrapAndSendRequest(aceDataStructure, arrayData, "LoadNewArrays", callback);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// Validates Planes
        /// </summary>
        /// <param name="gcfData">gcf data</param>
        /// <param name="requestID">requestId</param>
        /// <param name="callback">callback</param>
        public void ValidatePlanes(string gcfData, string requestID, Action<ACEDataStructure> callback)
        {
            try
            {
                // ValidatePlanes and ValidateDXF share the "VenueGeometry" header; only the
                // operation type tells them apart.
                var aceDataStructure = new ACEDataStructure()
                {
                    RequestID = requestID,
                    OperationType = "CreateUpdateValidate",
                };

                WrapAndSendRequest(aceDataStructure, gcfData, "VenueGeometry", callback);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// Validates DXF
        /// </summary>
        /// <param name="gcfData">gcf data</param>
        /// <param name="requestID">requestId</param>
        /// <param name="callback">callback</param>
        public void ValidateDXF(string gcfData, string requestID, Action<ACEDataStructure> callback)
        {
            try
            {
                // DxfValidate, like Import, is logged by length only in LogData.
                var aceDataStructure = new ACEDataStructure()
                {
                    RequestID = requestID,
                    OperationType = "DxfValidate",
                };

                WrapAndSendRequest(aceDataStructure, gcfData, "VenueGeometry", callback);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// ExportToGcf
        /// </summary>
        /// <param name="gcfData">gcf data</param>
        /// <param name="requestId">requestId</param>
        /// <param name="callback">callback</param>
        public void ExportToGcf(string gcfData, string requestId, Action<ACEDataStructure> callback)
        {
            try
            {
                var aceDataStructure = new ACEDataStructure()
                {
                    RequestID = requestId,
                    OperationType = "ExportPlanes"
                };

                // From here on, each method passes its operation type as the header too, so both
                // carry the same text.
                WrapAndSendRequest(aceDataStructure, gcfData, aceDataStructure.OperationType, callback);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// To send quick spl data
        /// </summary>
        /// <param name="quickSplData">quickSpl data</param>
        /// <param name="requestId">requestId</param>
        /// <param name="callback">callback</param>
        public void SendQuickSplData(string quickSplData, string requestId, Action<ACEDataStructure> callback)
        {
            try
            {
                var aceDataStructure = new ACEDataStructure()
                {
                    RequestID = requestId,
                    OperationType = "QuickSPL"
                };

                WrapAndSendRequest(aceDataStructure, quickSplData, aceDataStructure.OperationType, callback);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// To send direct spl data
        /// </summary>
        /// <param name="directSplData">directSPL data</param>
        /// <param name="requestId">requestId</param>
        /// <param name="directSPLTrigger">directSPLTrigger</param>
        /// <param name="callback">callback</param>
        public void SendDirectSplData(string directSplData, string requestId,DirectSPLTrigger directSPLTrigger, Action<ACEDataStructure> callback)
        {
            try
            {
                // The operation type is chosen from the trigger by AceConstantsHelper rather than
                // fixed, so one method serves several direct SPL operations.
                var operationType = AceConstantsHelper.GetOperationTypeForSpl(directSPLTrigger);
                var aceDataStructure = new ACEDataStructure()
                {
                    RequestID = requestId,
                    OperationType = operationType
                };

                WrapAndSendRequest(aceDataStructure, directSplData, aceDataStructure.OperationType, callback);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// To send Delay Optimizer data
        /// </summary>
        /// <param name="delayOptimizerData"></param>
        /// <param name="requestId"></param>
        /// <param name="callback"></param>
        public void SendDelayOptimizerData(string delayOptimizerData, string requestId, Action<ACEDataStructure> callback)
        {
            try
            {
                var aceDataStructure = new ACEDataStructure()
                {
                    RequestID = requestId,
                    OperationType = "DelayOptimizer"
                };

                WrapAndSendRequest(aceDataStructure, delayOptimizerData, aceDataStructure.OperationType, callback);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// Send Probes data
        /// </summary>
        /// <param name="probesData"></param>
        /// <param name="requestId"></param>
        /// <param name="callback"></param>
        public void SendProbesData(string probesData, string requestId, Action<ACEDataStructure> callback)
        {
            try
            {
                var aceDataStructure = new ACEDataStructure()
                {
                    RequestID = requestId,
                    OperationType = "MeasurementMode",
                };

                WrapAndSendRequest(aceDataStructure, probesData, aceDataStructure.OperationType, callback);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }

        public void SendAcoustic2DData(string acoustic2DData, string requestId, Action<ACEDataStructure> callback)
        {
            try
            {
                // Same envelope pattern as above, with operation type and header both
                // "Geom3Dto2D".
                var aceDataStructure = new ACEDataStructure()
                {
                    RequestID = requestId,
                    OperationType = "Geom3Dto2D",
                };

                WrapAndSendRequest(aceDataStructure, acoustic2DData, aceDataStructure.OperationType, callback);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }

        public void SendSplvsDistanceData(string splvsDistanceData, string requestId, Action<ACEDataStructure> callback)
        {
            try
            {
                // Same pattern, with operation type and header both "SPLoverDist".
                var aceDataStructure = new ACEDataStructure()
                {
                    RequestID = requestId,
                    OperationType = "SPLoverDist",
                };

                WrapAndSendRequest(aceDataStructure, splvsDistanceData, aceDataStructure.OperationType, callback);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// Sends Cancel Operation request
        /// </summary>
        public void SendCancelOperation(string requestId)
        {
            try
            {
                // The ID's character count is passed as its length, and a null ID throws and is
                // logged. Cancelling bypasses RequestQueue and RequestCallbackCollection, so any
                // stored callback for the ID stays until a response with that ID arrives.
                aceDll.SendCancelRequestToACE(requestId, requestId.Length);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }

        #region Private Methods

        /// <summary>
        /// Wrap header to the data
        /// </summary>
        /// <param name="header">Header</param>
        /// <param name="data">Array data in string format</param>
        private string GetDataWrappedWithHeader(string header, string data)
        {
            // Builds {"header":"<header>","jsondata":<data>} by concatenation. The header is
            // placed between quotes as given, and the data is inserted raw. For example, header
            // "QuickSPL" with data {"a":1} gives {"header":"QuickSPL","jsondata":{"a":1}}.
            var updatedPayloadToModule = "{\"header\":" + "\"" + header + "\"" + "," + "\"jsondata\":" + data + "}";
            return updatedPayloadToModule;
        }

        /// <summary>
        /// Wrap data with Request ID and send to ACE module
        /// </summary>
        /// <param name="aceDataStructure">ACE Data Structure</param>
        /// <param name="data">data to send to ACE</param>
        private void WrapAndSendRequest(ACEDataStructure aceDataStructure, string data,string header, Action<ACEDataStructure> callback)
        {
            // Timing is optional; when RunTimers is false the stopwatch is left untouched, and
            // OnACEResponse skips it as well.
            if(AppSettingsHelper.RunTimers)
            {
                //Reset stopwatch
                _stopwatch.Restart();
            }
            var requestData = GetDataWrappedWithHeader(header, data);
            // The wrapped envelope replaces Data, and it is this text that is logged and sent.
            aceDataStructure.Data = requestData;

            // A queued request is sent only while it is not curbed and is marked SentToEngine first,
            // so the response handler sees its state.
            if (RequestQueue.IsAnItemInTheQueue(aceDataStructure.RequestID) && RequestQueue.IsNotACurbedRequest(aceDataStructure.RequestID))
            {
                RequestQueue.SetState(aceDataStructure.RequestID, ProcessingState.SentToEngine);
                SendRequest(aceDataStructure, callback);
            }
            else if (!RequestQueue.IsAnItemInTheQueue(aceDataStructure.RequestID))
            {
                // Requests unknown to the queue are sent directly. A queued but curbed request
                // matches neither branch, so it is not sent, no callback is stored, and its caller
                // hears nothing.
                SendRequest(aceDataStructure, callback);
            }
        }

        private void SendRequest(ACEDataStructure aceDataStructure, Action<ACEDataStructure> callback)
        {
            // Stored before the native call, so the callback is already in place when a response
            // for this ID is handled. The indexer replaces any earlier callback with the same ID.
            RequestCallbackCollection[aceDataStructure.RequestID] = callback;
            SendRequestToACE(aceDataStructure);
        }

        /// <summary>
        /// Sends request to ACE with log
        /// </summary>
        /// <param name="aceDataStructure">Payload to be sent to ACE</param>
        private void SendRequestToACE(ACEDataStructure aceDataStructure)
        {
            // The request is logged before the engine call, so it appears in the log even when the
            // native call fails.
            LogData("Input to ACE: ", aceDataStructure);
            aceDll.SendRequestToACE(aceDataStructure);
        }
        #endregion

        #region Log Requests and Responses
        private void LogData(string messageTemplate, ACEDataStructure aceDataStructure)
        {
            // A copy without Data is logged through serialization, so the potentially large
            // payload is not serialized along with the metadata.
            var ace = new ACEDataStructure()
            {
                RequestID = aceDataStructure.RequestID,
                OperationType = aceDataStructure.OperationType,
                StatusMessage = aceDataStructure.StatusMessage,
                Status = aceDataStructure.Status,
            };

            PredictionLogger.Debug(messageTemplate, ace);
            // Import and DxfValidate payloads are logged only by their character count; every
            // other payload is logged in full without serialization.
            if (aceDataStructure.OperationType != "Import" && aceDataStructure.OperationType != "DxfValidate")
            {
                PredictionLogger.DebugWithoutSerialization(messageTemplate, aceDataStructure.Data);
            }
            else
            {
                PredictionLogger.Information("Length of the {0} in characters is {1} for the operation type {2}", messageTemplate, aceDataStructure.Data.Length, aceDataStructure.OperationType);
            }
        }
        #endregion

        #region ACE Callbacks

        /// <summary>
        /// ACE log to Ace Module exe
        /// </summary>
        /// <param name="logMessage">log string</param>
        private void OnLogFromACE(string logMessage, int type)
        {
            try
            {
                // The engine's integer follows ACELogType order: 0 is an exception and 1 is
                // information. Any other value falls to the default branch and its message is not
                // logged.
                switch ((ACELogType)type)
                {
                    case ACELogType.ACE_ERR_EXCEPTION:
                        PredictionLogger.Error(MODULE_NAME + logMessage);
                        // Exception logs also notify the handler given to RegisterCallback, if
                        // there is one.
                        if (ExceptionCallback != null)
                            ExceptionCallback();
                        break;
                    case ACELogType.ACE_INFO:
                        PredictionLogger.Information(MODULE_NAME + logMessage);
                        break;
                    default:
                        PredictionLogger.Information("Log type not defined fro ACE");
                        break;
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// Response from ACE
        /// </summary>
        /// <param name="responseString">Response string</param>
        /// <param name="requestId">Resposne ID</param>
        /// <param name="operationType">operation type</param>
        /// <param name="statusMessage">status message</param>
        /// <param name="status">status</param>
        private void OnACEResponse(string responseString, string requestId, string operationType, string statusMessage, int status)
        {
            try
            {

                if(AppSettingsHelper.RunTimers)
                {
                    // Stopped and reset after logging, so the next send starts from zero.
                    _stopwatch.Stop();
                    PredictionLogger.Information("*** Time taken by Ace for Operation type {0} is {1} ms", operationType, _stopwatch.Elapsed.TotalMilliseconds);
                    _stopwatch.Reset();
                }

                //Prepare data structure
                ACEDataStructure aceDataStructure = new()
                {
                    Data = responseString,
                    RequestID = requestId,
                    OperationType = operationType,
                    StatusMessage = statusMessage,
                    Status = (AceStatus)status
                };

                // Logged before delivery, so responses whose callbacks are not invoked still
                // appear in the log.
                LogData("Output from ACE: ", aceDataStructure);

                var responseId = aceDataStructure.RequestID;
                // TryRemove fetches and deletes in one step. A response with an unknown or
                // already-answered ID is logged but delivered to no one.
                if (RequestCallbackCollection.TryRemove(responseId, out var callback))
                {
                    if (RequestQueue.IsAnItemInTheQueue(responseId))
                    {
                        // The state recorded for this ID decides whether the caller still wants
                        // this response.
                        RequestQueue.GetCurrentAction(responseId, out var state);
                        // Already processed, dropped or curbed requests are not delivered, but the queue
                        // is still advanced so later items keep flowing.
                        if (state != ProcessingState.DequeuedByQueueWatcher && state != ProcessingState.DropIt && RequestQueue.IsNotACurbedRequest(responseId))
                        {
                            callback(aceDataStructure);
                        }
                        // The queue is advanced whether or not the response was delivered, so one
                        // dropped item does not stall later ones.
                        RequestQueue.DequeAndProcessNextQueue(responseId);
                    }
                    else
                    {
                        // Requests that never went through the queue are delivered
                        // unconditionally.
                        callback(aceDataStructure);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown by caller callbacks also end here and are logged, so none
                // propagate back into the engine's callback.
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }
        #endregion
    }
}
