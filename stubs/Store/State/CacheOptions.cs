// Stand-in for the platform: cache settings of a platform service.
namespace Lordetro.Em2s.Application;

/// <summary>
/// Cache options.
/// </summary>
public class CacheOptions
{
    /// <summary>
    /// Gets or sets a value indicating whether the cache is used.
    /// </summary>
    public bool EnableCache { get; set; }

    /// <summary>
    /// Gets or sets how long a cached entry lives (the caller chooses the unit).
    /// </summary>
    public int CachedVersionTimeToLive { get; set; }
}
