/*
 * Keeps JSON strings in a process-wide in-memory cache keyed by id, so a payload stored by one
 * call can be read back by a later call until it expires. Each entry expires a fixed span after it
 * is set, two minutes unless the caller passes another span.
 */
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using System;

namespace PredictionAPI.Hubs
{
    public static class JsonCacheHelper
    {
        private static readonly MemoryCache _cache = new MemoryCache(new MemoryCacheOptions());

        public static void CacheLargeJson(string id, string json, TimeSpan? expiration = null)
        {
            var options = new MemoryCacheEntryOptions
            {
                AbsoluteExpirationRelativeToNow = expiration ?? TimeSpan.FromMinutes(2) // Default 2 mins
            };

            // Set replaces any entry already under the same id and restarts its expiry from now.
            _cache.Set(id, json, options);
        }

        public static string GetLargeJsonById(string id)
        {
            if (!_cache.TryGetValue(id, out string json))
            {
                return null;
            }
            return json;
        }

        public static void RemoveLargeJson(string id)
        {
            _cache.Remove(id);
        }

        public static void ClearCache()
        {
            _cache.Clear(); // If you need to reset everything manually
        }
    }
}
