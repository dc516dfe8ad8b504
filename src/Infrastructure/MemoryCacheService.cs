/*
 * Caches values whose lookup depends on a related index: each value sits under its own key, and a
 * string set under a second key lists which related values have been stored. A read succeeds only
 * when that set holds the requested related value. Both paths do nothing when the dashboard
 * settings turn caching off.
 */
using Dashboard.Backend.Domain.Interfaces;
using static Dashboard.Backend.Domain.StaticData;
using Microsoft.Extensions.Caching.Memory;

namespace Dashboard.Backend.Infrastructure;

public class MemoryCacheService : ICacheService
{
    /// <summary>
    /// Static, so one lock serializes set updates across every instance of this service.
    /// </summary>
    private static readonly SemaphoreSlim _lock = new(1, 1);
    private readonly IMemoryCache _cache;

    public MemoryCacheService(IMemoryCache cache) => _cache = cache;

    public async Task<T?> GetRelatedCacheAsync<T>(string cacheKey, string otherCacheKey, string otherCacheValue)
    {
        if (!DashboardSettings.Value.AllowCaching) return default;

        if (_cache.TryGetValue(otherCacheKey, out HashSet<string>? relations))
        {
            // A value absent from the set means a miss, even if the data entry still exists.
            if (relations!.Contains(otherCacheValue))
            {
                return !_cache.TryGetValue(cacheKey, out T? data) ? default : data;
            }
        }

        return default;
    }

    public async Task<T> SetRelatedCacheAsync<T>(string cacheKey, T data,
        string otherCacheKey,
        string otherCacheValue,
        TimeSpan? slidingExpiration = null)
    {
        if (!DashboardSettings.Value.AllowCaching) return data;

        // With no expiration given, entries expire after two days without access; the set reuses
        // the same options.
        MemoryCacheEntryOptions options = new() { SlidingExpiration = slidingExpiration ?? TimeSpan.FromDays(2) };
        _cache.Set(cacheKey, data, options);

        await _lock.WaitAsync();

        try
        {
            if (!_cache.TryGetValue(otherCacheKey, out HashSet<string>? relations))
            {
                relations = new HashSet<string>();
            }
            else
            {
                // A copy takes the new value, so a reader outside the lock never sees the set it
                // holds change.
                relations = new HashSet<string>(relations!);
            }

            // The set is written back only when the value is new, so a duplicate leaves the stored
            // set and its expiration untouched.
            if (relations!.Add(otherCacheValue))
            {
                _cache.Set(otherCacheKey, relations, options);
            }
        }
        finally
        {
            _lock.Release();
        }

        return data;
    }
}
