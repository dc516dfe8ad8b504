/*
 * Carries a single integer sliding expiration setting for caching.
 */
namespace Dashboard.Backend.Domain;
public class CacheSettings
{
    public int SlidingExpiration { get; set; }
}
