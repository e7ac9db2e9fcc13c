using System;
using System.Threading.Tasks;
using PredictionAPIHandler.Handlers;
using Microsoft.AspNetCore.SignalR;
using PredictionDTO.CAS;
using Serilog;
using Utilities;

namespace PredictionAPI.Hubs
{
    // Class: Represents the SignalR Hub for CAS communication
    public class CASHub : Hub
    {
        // Variable: Stores the Client Information
        private static ClientInformation? ClientInformation;

        // Variable: Stores the hub clients captured when the client connected
        private static IHubCallerClients? HubClients;

        // Variable: Stores the CASCommandHandler
        private readonly CASCommandHandler CasCommandHandler;

        #region Connection Mangement

        // Constructor: Initializes the CASHub with the CASCommandHandler
        public CASHub(CASCommandHandler handler)
        {
            CasCommandHandler = handler;
        }

        // Method: Called when a new connection is made to the SignalR Hub
        public override async Task OnConnectedAsync()
        {
            PredictionLogger.Information("CASHub client connected: " + Context.ConnectionId);

            // Each connect adds a subscription and each disconnect removes one; with several
            // connections the handler fires once per subscription.
            CasCommandHandler.RespondToCac += _casCommandHandler_RespondToCac;

            await base.OnConnectedAsync();
        }

        /// <summary>
        /// The command handler passes the CASResponse as the event sender rather than in the event
        /// args.
        /// </summary>
        private static void _casCommandHandler_RespondToCac(object? sender, EventArgs e)
        {
            if (ClientInformation == null)
            {
                PredictionLogger.Error("CASHub RespondToCac fired but no client is connected. Response dropped.");
                return;
            }

            var response = sender as CASResponse;
            if (response == null)
            {
                PredictionLogger.Error("CASHub RespondToCac fired with unexpected sender type. Response dropped.");
                return;
            }

            // Stamps the reply with the stored client's connection id so the front end can match
            // it to its session.
            response.ConnectionId = ClientInformation.ConnectionId;
            // Fire-and-forget from a synchronous event handler; only faults are logged, and the
            // send is made through the clients captured when the client connected.
            HubClients!.Client(ClientInformation.ConnectionId).SendAsync("notify", response).ContinueWith(t =>
            {
                PredictionLogger.Error(t.Exception, "CASHub SendMessage failed in RespondToCac");
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        // Method: Called to send a message to the connected client
        public async Task SendMessage(object message)
        {
            if (ClientInformation == null || string.IsNullOrEmpty(ClientInformation.ConnectionId))
            {
                PredictionLogger.Error("Cannot send CAS message: no client connected. Message dropped.");
                return;
            }

            await Clients.Client(ClientInformation.ConnectionId).SendAsync("notify", message);
        }
        #endregion

        #region Client Call Responders

        // Method : Called to validate and complete the connection to SignalR (Backend)
        public Task<CASResponse> Connect(ClientInformation clientInformation)
        {
            if (!ValidateConnectionInformation(clientInformation))
            {
                PredictionLogger.Error("CASHub Connect: invalid ClientInformation from connection " + Context.ConnectionId + ". Connection rejected.");
                return Task.FromResult(new CASResponse
                {
                    ConnectionId = Context.ConnectionId,
                    ErrorType = "Validation Failed"
                });
            }

            // Static, so the last successful Connect replaces any earlier client for all hub
            // instances.
            HubClients = Clients;
            ClientInformation = clientInformation;
            ClientInformation.ConnectionId = Context.ConnectionId;

            return Task.FromResult(new CASResponse
            {
                ConnectionId = ClientInformation.ConnectionId,
                ErrorType = string.Empty
            });
        }

        // Method: Called to Execute a specific Command from the Front End
        public async Task Execute(LACPanelRequest request)
        {
            if (request is null)
            {
                PredictionLogger.Error("CASHub Execute called with null request. Ignored.");
                return;
            }
            if (ClientInformation == null)
            {
                PredictionLogger.Error("CASHub Execute called but no client is connected. Request dropped.");
                return;
            }
            // Commands run only when they carry the connection id granted by Connect; anything
            // else gets an error reply instead.
            if (ClientInformation.ConnectionId == request.ConnectionId)
                await CasCommandHandler.Process(request, ClientInformation);
            else
            {
                PredictionLogger.Error("CASHub Execute: ConnectionId mismatch. Expected: " + ClientInformation.ConnectionId + ", Received: " + request.ConnectionId);
                var err = new GALNELIX_ErrorResponse(request);
                err.ErrorType = "Invalid Connection Id";
                await SendMessage(err);
            }
        }
        #endregion

        #region Connection Termination
        // Method: Called when the client disconnects from the SignalR Hub
        public override async Task OnDisconnectedAsync(Exception exception)
        {
            PredictionLogger.Information("CASHub disconnected. Exception: " + exception?.Message);

            CasCommandHandler.RespondToCac -= _casCommandHandler_RespondToCac;
            // Releases the command handler and clears the stored client only when no client is
            // registered or the registered client is the one disconnecting.
            if (ClientInformation == null || ClientInformation.ConnectionId == Context.ConnectionId)
            {
                CasCommandHandler.Release();

                ClientInformation = null;
            }
            await base.OnDisconnectedAsync(exception);
        }
        #endregion

        #region Helpers
        // Method: Validates the information provided during the connection phase by the client
        private bool ValidateConnectionInformation(ClientInformation clientInformation)
        {
            // Only a null check; any non-null ClientInformation is accepted.
            return clientInformation != null;
        }
        #endregion
    }
}
