using System.Collections.Concurrent;
using System.Text;
using System.Text.Json;
using Infrastructure;
using Microsoft.AspNetCore.SignalR;
using PredictionAPI.Hubs;
using PredictionDTO.FEResponse;
using Utilities;

namespace PredictionAPI.Services
{
    /// <summary>
    /// SignalR service to communicate with the Front-End.
    /// This class is the only communication method to send data to our UI
    /// </summary>
    public class SignalRService : ISignalRService
    {
        /// <summary>
        /// Messages go out through the hub context, not a hub instance, so sending works outside
        /// any hub method call.
        /// </summary>
        private readonly IHubContext<SOLROZOHub> _hubContext;
        private static readonly JsonSerializerOptions _jsonOptions = new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase };

        public SignalRService(IHubContext<SOLROZOHub> hubContext)
        {
            _hubContext = hubContext;
        }

        /// <summary>
        /// Send the given message object to the UI through SignalR.
        /// </summary>
        /// <param name="message">The object to send</param>
        public async Task SendMessageAsync(object message)
        {
            try
            {
                // Anything not a FEResponseDTO, null included, is logged and dropped, never
                // thrown.
                if (message is not FEResponseDTO fEResponseDTO)
                {
                    PredictionLogger.Error($"SignalRService.SendMessageAsync: message is null or not a FEResponseDTO (type: {message?.GetType().Name ?? "null"}). Message dropped.");
                    return;
                }
                // Event type name of the message
                var eventTypeName = fEResponseDTO.EventTypeName;

                // Determine which connection to send the message to
                var connectionId = SOLROZOHub.CurrentConnectionId;
                // Only the single connection stored in SOLROZOHub.CurrentConnectionId receives
                // messages; while nobody is connected messages are lost, not queued.
                if (string.IsNullOrEmpty(connectionId))
                {
                    PredictionLogger.Error($"Cannot send SignalR message (EventType: {eventTypeName}): No client connected. Message dropped.");
                    return; // Cannot send message without a connection
                }

                // We have seen Json is not serializable for some dtos, so send the image through a djb stream request end point rather than through json message.
                if (eventTypeName == "prediction.geometry.projectsimagedata" || eventTypeName == "prediction.geometry.updaterecentproject")
                {
                    // These two event types are never serialized here; the live object is cached
                    // under a new GUID and the client fetches it with that id.
                    var streamId = Guid.NewGuid().ToString();
                    // Cache the live object itself instead of serializing it
                    ObjectCacheHelper.Cache(streamId, message);

                    await _hubContext.Clients.Client(connectionId)
                      .SendAsync("StartStreamingDto", streamId);
                    return;
                }

                var json = JsonSerializer.Serialize(message, _jsonOptions);
                var jsonBytes = Encoding.UTF8.GetByteCount(json);

                // ChunkSize is in megabytes and 0 turns streaming off; with ChunkSize 2, a message
                // over 2 * 1024 * 1024 = 2,097,152 UTF-8 bytes is streamed.
                if (AppSettingsHelper.ChunkSize != 0 && jsonBytes > (AppSettingsHelper.ChunkSize * 1024 * 1024))
                {
                    // Three.js data is split in two streams: the vertices alone, then the rest of
                    // the message with the vertices left empty.
                    if (message is ThreeJsDataResponseDTO threeJsDataResponse)
                    {
                        var vertices = threeJsDataResponse.Data.Vertices;
                        var verticesStreamId = Guid.NewGuid().ToString();

                        var verticesJson = JsonSerializer.Serialize(vertices, _jsonOptions);

                        JsonCacheHelper.CacheLargeJson(verticesStreamId, verticesJson);

                        // Clearing must follow serializing the vertices; it also empties the
                        // caller's own DTO, which no longer holds its vertices after this call.
                        threeJsDataResponse.Data.Vertices.Clear();

                        var messageJsonStreamId = Guid.NewGuid().ToString();

                        var messageJson = JsonSerializer.Serialize(threeJsDataResponse, _jsonOptions);

                        JsonCacheHelper.CacheLargeJson(messageJsonStreamId, messageJson);

                        await _hubContext.Clients.Client(connectionId)
                        .SendAsync("StartStreamingThreeJs", verticesStreamId, messageJsonStreamId);
                        return;
                    }
                    var streamId = Guid.NewGuid().ToString();
                    JsonCacheHelper.CacheLargeJson(streamId, json);

                    await _hubContext.Clients.Client(connectionId)
                        .SendAsync("StartStreaming", streamId);

                    return;
                }

                // Geometry data is not written to the debug log, to keep the log files small.
                if (fEResponseDTO.EventTypeName != "prediction.geometry.geometrydata")
                {
                    //use this for debugging response sent to FE via SignalR
                    PredictionLogger.Debug("Sending from SolrozoManager to FE via SignalR - ", message);
                }

                // Any exception below is logged and swallowed, so callers never see a failed send.
                await _hubContext.Clients.Client(connectionId).SendAsync("Notify", string.Empty, message);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in SendMessageAsync");
            }
        }
    }
}
