/*
 * Bridges component-as-service panel requests to the service and routes every reply back through
 * the RespondToCac event. The constructor registers the private sender as the service's callback.
 * It also subscribes to the static array-removed event so the service drops state for deleted
 * arrays. Process validates the request and dispatches on the command string. If validation, an
 * unknown command or an exception produced an error response, that error goes out through the same
 * event. Release clears the subscriptions the service holds.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using VenueSynthesisService.Interfaces;
using PredictionDTO.CAS;
using Utilities;
using VenueSynthesisDataAccess.Acoustics.Loudspeakers;
using System.Text.Json;

namespace PredictionAPIHandler.Handlers
{
    public class CASCommandHandler
    {
        #region Private Variables
        private readonly IPredictionEvents _predictionEvents;
        private readonly IComponentAsService _cas;
        /// <summary>
        /// Raised with the response object as the sender and null args, so subscribers must read
        /// the response from the sender.
        /// </summary>
        public event EventHandler RespondToCac;
        #endregion

        #region Constructors
        public CASCommandHandler(IComponentAsService componentAsService, IPredictionEvents predictionEvents)
        {
            _cas = componentAsService;
            _predictionEvents = predictionEvents;
            // Lets the service push messages on its own, outside any Process call, through the
            // same event.
            _cas.SetCallBackFunc(SendMessageToCac);
            // The event is static on the data-access type, so array removals raised anywhere reach
            // this handler.
            ArrayLoaderDataAccess.ArrayRemoved += ArrayLoaderDataAccess_ArrayRemoved;
        }
        private void ArrayLoaderDataAccess_ArrayRemoved(object sender, EventArgs e)
        {
            // A null id list means every array was removed, so all are dropped. Otherwise only the
            // listed ids are dropped. The raiser must pass ArrayDeletedEventArgs for the cast to
            // yield a value.
            if ((e as ArrayDeletedEventArgs).ArrayIds == null)
            {
                _cas.DropAllArrays();
                return;
            }
            _cas.DropRemovedArrays((e as ArrayDeletedEventArgs).ArrayIds);
        }
        #endregion

        /// <summary>
        /// Processes the specified request.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="clientInformation">The client information.</param>
        public async Task Process(LACPanelRequest request, ClientInformation clientInformation)
        {
            // Stays null on success. A non-null value at the end is the only thing that triggers
            // an error reply.
            GALNELIX_ErrorResponse errorResponse = null;
            if (request.Data == null || string.IsNullOrEmpty(request.Data.command))
            {
                errorResponse = new GALNELIX_ErrorResponse(request);
                errorResponse.SetErrorMsg("Invalid Data/Command");
            }
            else
            {
                // A blank value is only logged, and processing continues with the command.
                if (request.Data.value != null && request.Data.value.ToString().Length <= 0)
                {
                    PredictionLogger.Information("Input data is blank. We have seen this due to casting:(");
                }
                try
                {
                    // Command names are matched exactly and are case-sensitive. Any other string
                    // falls to the default error.
                    switch (request.Data.command)
                    {
                        case "GET_PARAMETER_INFO":
                            {
                                _cas.GetParamResponse(request, SendMessageToCac);
                            }
                            break;

                        case "SUBSCRIBE_PARAMETER":
                            {
                                _cas.GetSubResponse(request, SendMessageToCac);
                                // A subscription sends two replies in order: the subscription
                                // response, then the master-bypass attribute-change response.
                                _cas.GetAttributeChangeResponseForMasterBypass(request, SendMessageToCac);
                                break;
                            }

                        case "SET_PARAMETER":
                            {
                                // A set has no reply of its own here. Replies come through the
                                // service callback and, for system_group ids, through the
                                // confirmation in SetValueFromFE.
                                SetValueFromFE(request);
                            }
                            break;

                        case "EXEC_PARAMETER":
                            {
                                ExecValueFromFE(request);
                            }
                            break;

                        case "UNSUBSCRIBE_PARAMETER":
                            {
                                _cas.GetUnSubResponse(request, SendMessageToCac);
                            }
                            break;
                        default:
                            {
                                errorResponse = new GALNELIX_ErrorResponse(request);
                                errorResponse.SetErrorMsg("Unknown request parameter");
                                break;
                            }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception thrown during dispatch becomes an error response that carries
                    // the exception message.
                    errorResponse = new GALNELIX_ErrorResponse(request);
                    errorResponse.SetErrorMsg(ex.Message);
                }
            }
            if (errorResponse != null)
            {
                SendMessageToCac(errorResponse);
            }
        }

        /// <summary>
        /// Releases the resources.
        /// </summary>
        public void Release()
        {
            _cas.ClearSubscriptions();
        }

        private async Task ExecValueFromFE(LACPanelRequest request)
        {
            // Acts only on a "bump" command whose first argument has the key "mult". Any other
            // exec command is ignored with no reply.
            if (request.Data.execCommand.Equals("bump")
            && request.Data.args != null && request.Data.args.Length != 0
            && request.Data.args[0].key.Equals("mult"))
            {
                // Example: args [{key:"mult", value:"1.5"}] passes 1.5 to BumpParameterValue. A
                // value that cannot be parsed as a double throws FormatException.
                await _cas.BumpParameterValue(request.Data.idInfo, Double.Parse(request.Data.args[0].value), SendMessageToCac);
            }
        }

        #region Private Methods
        private async Task SetValueFromFE(LACPanelRequest request)
        {
            // The value is cast to System.Text.Json's JsonElement, so the request value must hold
            // one. The format string is mapped to its enum before the call.
            var isModified = await _cas.SetParameterValue(request.Data.idInfo, (JsonElement)request.Data.value, InMemoryEnumDescriptor.GetFormatEnum(request.Data.format), SendMessageToCac);
            // Only a modified system_group parameter gets the explicit set-param confirmation
            // below.
            if (isModified && request.Data.idInfo.Id.Equals("system_group"))
            {
                GALNELIX_SetParamResponse response = new GALNELIX_SetParamResponse(request);
                response.Data = new LACPanelSetParamResponseInfo(request);
                SendMessageToCac(response);
                // Id and Path are joined with no separator, so Path must carry the slash. Example:
                // Id "system_group" plus Path "/circuit_id" matches.
                if ((request.Data.idInfo.Id + request.Data.idInfo.Path).Equals("system_group/circuit_id"))
                {
                    HighlightRaysEventArgs highlightRayArgs = new HighlightRaysEventArgs
                    {
                        CircuitName = Convert.ToString(request.Data.value)
                    };
                    // Changing the circuit id also asks listeners to highlight rays for that
                    // circuit, named by the request value converted to a string.
                    _predictionEvents.FireHighlightRays(this, highlightRayArgs);
                }
            }
        }

        private void SendMessageToCac(CASResponse response)
        {
            // The response is dropped silently when no one is subscribed.
            RespondToCac?.Invoke(response, null);
        }
        #endregion
    }
}
