/*
 * Holds arbitrary objects in a process-wide in-memory cache keyed by id, kept apart from the JSON
 * string cache and using the same two-minute default absolute expiry. Get returns the stored value
 * typed as object, so callers must cast it, and returns null on a miss or after expiry.
 */
using System;
using PredictionDTO.FEResponse;
using Microsoft.Extensions.Caching.Memory;

namespace PredictionAPI.Hubs
{
    public static class ObjectCacheHelper
    {
        private static readonly MemoryCache _cache = new MemoryCache(new MemoryCacheOptions());

        public static void Cache(string id, object dto, TimeSpan? expiration = null)
        {
            var options = new MemoryCacheEntryOptions
            {
                AbsoluteExpirationRelativeToNow = expiration ?? TimeSpan.FromMinutes(2) // Default 2 mins
            };

            _cache.Set(id, dto, options);
        }

        public static object Get(string id)
        {
            if (!_cache.TryGetValue(id, out object dto))
                return null;
            return dto;
        }

        public static void Remove(string id)
        {
            _cache.Remove(id);
        }

        public static void ClearCache()
        {
            _cache.Clear();
        }
    }
}
