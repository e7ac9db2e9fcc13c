/*
 * SignalR hub that streams cached payloads to the front end and tracks the connected client.
 * StreamJsonData takes a large JSON string from JsonCacheHelper and yields it as UTF-8 chunks.
 * _activeStreams records which dataIds each connection is streaming, so a disconnect can purge
 * them. StreamDto yields one cached object. OnConnectedAsync stores the newest connection id,
 * FeReadyForMessages opens the signalling gate, and OnDisconnectedAsync closes that gate and wipes
 * both caches.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Infrastructure;
using Infrastructure.Interfaces;
using Microsoft.AspNetCore.SignalR;
using PredictionAPI;
using Utilities;

namespace PredictionAPI.Hubs
{
    public class SOLROZOHub : Hub
    {
        private readonly ISignallingEvents _signallingEvents;
        private readonly ISolrozoManager _solrozoManager;
        /// <summary>
        /// Maps a connection id to the set of dataIds it is streaming; the byte values are unused
        /// placeholders set to 0. The field is static so all per-call hub instances share it.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, byte>> _activeStreams = new();

        /// <summary>
        /// Static and overwritten on each connect, so it holds the most recently connected client.
        /// </summary>
        public static string CurrentConnectionId { get; private set; }

        public SOLROZOHub(ISignallingEvents signallingEvents, ISolrozoManager solrozoManager)
        {
            _signallingEvents = signallingEvents;
            _solrozoManager = solrozoManager;
        }

        /// <summary>
        /// The cancellation token fires when the client cancels the stream.
        /// </summary>
        public async IAsyncEnumerable<JsonChunk> StreamJsonData(string dataId, [EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrWhiteSpace(dataId))
            {
                PredictionLogger.Error("StreamJsonData called with invalid dataId");
                yield break;
            }

            var connectionId = Context.ConnectionId;

            // Track this dataId as active for this connection.
            _activeStreams.AddOrUpdate(connectionId, new ConcurrentDictionary<string, byte> { [dataId] = 0 }, (key, set) => { set.TryAdd(dataId, 0); return set; });

            // A null result means the entry is gone, for example because a disconnect already
            // purged it.
            var dataStr = JsonCacheHelper.GetLargeJsonById(dataId);
            if (dataStr == null)
            {
                // Already removed (e.g. by disconnect handler).
                if (_activeStreams.TryGetValue(connectionId, out var set)) set.TryRemove(dataId, out _);
                yield break;
            }
            // ChunkSize is in MiB, so a ChunkSize of 2 gives 2,097,152 bytes per chunk.
            int maxSize = 1024 * 1024 * AppSettingsHelper.ChunkSize;
            byte[] bytes = Encoding.UTF8.GetBytes(dataStr);
            // For example, 5,000,000 bytes with 2 MiB chunks gives ceil(2.38) = 3 chunks, and the
            // last one is 805,696 bytes. An empty string gives 0 chunks, so nothing is yielded but
            // the finally block still runs.
            int totalChunks = (int)Math.Ceiling((double)bytes.Length / maxSize);
            // One decoder is shared by all chunks, so a multi-byte character split across a chunk
            // boundary is held back and emitted with the next chunk. It is flushed only on the
            // last chunk.
            var decoder = Encoding.UTF8.GetDecoder();

            try
            {
                for (int i = 0; i < totalChunks; i++)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    int offset = i * maxSize;
                    int size = Math.Min(maxSize, bytes.Length - offset);
                    var chunkBytes = new byte[size];
                    Buffer.BlockCopy(bytes, offset, chunkBytes, 0, size);
                    bool isLastChunk = i == totalChunks - 1;
                    // The count and the decode use the same flush flag, so the array exactly fits
                    // the characters emitted for this chunk.
                    var chars = new char[decoder.GetCharCount(chunkBytes, 0, size, isLastChunk)];
                    decoder.GetChars(chunkBytes, 0, size, chars, 0, isLastChunk);
                    var payload = new string(chars);

                    PredictionLogger.Information("Sending chunk {0} of total chunks {1}", i + 1, totalChunks);
                    // Index is zero-based, and TotalChunks tells the client how many pieces to
                    // reassemble.
                    yield return new JsonChunk
                    {
                        Index = i,
                        Payload = payload,
                        TotalChunks = totalChunks
                    };
                }
                PredictionLogger.Information($"StreamJsonData: All {totalChunks} chunk(s) sent successfully for dataId: {dataId}.");
            }
            finally
            {
                // Runs on completion, cancellation or early disposal, so each dataId's cached JSON
                // is consumed by a single stream.
                if (_activeStreams.TryGetValue(connectionId, out var set)) set.TryRemove(dataId, out _);
                JsonCacheHelper.RemoveLargeJson(dataId);
            }
        }

        public async IAsyncEnumerable<object> StreamDto(string dataId, [EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrWhiteSpace(dataId))
            {
                PredictionLogger.Error("StreamDto called with invalid dataId");
                yield break;
            }

            var dto = ObjectCacheHelper.Get(dataId);
            // Removed before the null check, so a dataId can be read only once.
            ObjectCacheHelper.Remove(dataId);
            if (dto == null)
            {
                PredictionLogger.Error($"StreamDto: No data found for dataId: {dataId}");
                yield break;
            }

            cancellationToken.ThrowIfCancellationRequested();
            yield return dto;
            // Runs only after the consumer requests the next item, and EventTypeName is null for
            // other DTO types.
            PredictionLogger.Information($"StreamDto: Streamed DTO for dataId: {dataId}, eventType: {(dto as PredictionDTO.FEResponse.FEResponseDTO)?.EventTypeName}");
        }
        // Called automatically when a client connects
        public override System.Threading.Tasks.Task OnConnectedAsync()
        {
            var connId = Context.ConnectionId;
            PredictionLogger.Information("SignalR Client Connected: " + connId);

            // A later connection replaces this value.
            CurrentConnectionId = connId;
            return base.OnConnectedAsync();
        }

        public Task FeReadyForMessages()
        {
            PredictionLogger.Information("FE signalled ready. Opening SignalR gate and flushing pending theme if any.");

            // Mark gate as open
            _signallingEvents.FeSignalRConnected.Set();

            // Flush any pending theme that was waiting for FE readiness
            _solrozoManager.SendPendingTheme();

            return Task.CompletedTask;
        }

        public override Task OnDisconnectedAsync(Exception exception)
        {
            var connId = Context.ConnectionId;
            PredictionLogger.Information("SignalR disconnected: " + connId + ", Exception: " + exception?.Message);

            // Clear any in-flight large JSON cache entries for this connection.
            if (_activeStreams.TryRemove(connId, out var dataIds))
            {
                // Each dataId still in flight for this connection is removed individually.
                foreach (var id in dataIds.Keys)
                {
                    // A per-id try keeps one failed removal from stopping the rest.
                    try { JsonCacheHelper.RemoveLargeJson(id); }
                    catch (Exception ex) { PredictionLogger.Error("Error clearing cache for dataId: " + id + " on disconnect: " + ex.Message); }
                }
            }

            // Allow a future client to claim CurrentConnectionId, unless a newer client already
            // has.
            if (CurrentConnectionId == connId)
            {
                CurrentConnectionId = null;
                // The gate closes only when the disconnecting client is the current one.
                _signallingEvents.FeSignalRConnected.Reset();
            }

            // Belt-and-suspenders: wipe everything in case tracking was off.
            JsonCacheHelper.ClearCache();
            // Both ClearCache calls drop every entry, regardless of which connection added it.
            ObjectCacheHelper.ClearCache();
            return base.OnDisconnectedAsync(exception);
        }
    }
}
