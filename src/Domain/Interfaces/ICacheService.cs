using System;
using System.Threading.Tasks;

namespace Dashboard.Backend.Domain.Interfaces
{
    /// <summary>
    /// Both methods pass the same otherCacheKey and otherCacheValue pair alongside cacheKey.
    /// slidingExpiration defaults to null, so callers that omit it leave expiry to the
    /// implementation.
    /// </summary>
    public interface ICacheService
    {
        /// <summary>
        /// Sets the related cache async.
        /// </summary>
        /// <param name="cacheKey">The cache key.</param>
        /// <param name="data">The data.</param>
        /// <param name="otherCacheKey">The other cache key.</param>
        /// <param name="otherCacheValue">The other cache value.</param>
        /// <param name="slidingExpiration">The sliding expiration.</param>
        Task<T> SetRelatedCacheAsync<T>(string cacheKey, T data, string otherCacheKey,
            string otherCacheValue, TimeSpan? slidingExpiration = null);

        /// <summary>
        /// Gets the related cache async.
        /// </summary>
        /// <param name="cacheKey">The cache key.</param>
        /// <param name="otherCacheKey">The other cache key.</param>
        /// <param name="otherCacheValue">The other cache value.</param>
        Task<T> GetRelatedCacheAsync<T>(string cacheKey, string otherCacheKey, string otherCacheValue);
    }
}
