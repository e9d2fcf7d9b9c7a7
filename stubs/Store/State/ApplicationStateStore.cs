// Stand-in for the platform: process-wide state shared between requests and jobs, kept in the memory cache by region and key.
using Microsoft.Extensions.Caching.Memory;

namespace Lordetro.Em2s.Application;

/// <summary>
/// Application state store: values stored by (region, key) in an <see cref="IMemoryCache"/>, each with its own lifetime.
/// </summary>
public class ApplicationStateStore
{
    private readonly IMemoryCache cache;

    /// <summary>
    /// Initializes a new instance of the <see cref="ApplicationStateStore"/> class.
    /// </summary>
    public ApplicationStateStore(IMemoryCache cache)
    {
        this.cache = cache;
    }

    /// <summary>
    /// Stores a value; it expires <paramref name="timeToLive"/> after being set.
    /// </summary>
    public void Set<T>(string region, object key, T value, TimeSpan timeToLive)
    {
        ArgumentNullException.ThrowIfNull(region);
        ArgumentNullException.ThrowIfNull(key);
        this.cache.Set(new StateKey(region, key), value, timeToLive);
    }

    /// <summary>
    /// Reads a value; false when it is absent, expired, or not a <typeparamref name="T"/>.
    /// </summary>
    public bool TryGetValue<T>(string region, object key, out T? value)
    {
        ArgumentNullException.ThrowIfNull(region);
        ArgumentNullException.ThrowIfNull(key);
        if (this.cache.TryGetValue(new StateKey(region, key), out var stored) && stored is T typed)
        {
            value = typed;
            return true;
        }

        value = default;
        return false;
    }

    /// <summary>
    /// Removes a value (nothing happens when it is absent).
    /// </summary>
    public void Remove(string region, object key)
    {
        ArgumentNullException.ThrowIfNull(region);
        ArgumentNullException.ThrowIfNull(key);
        this.cache.Remove(new StateKey(region, key));
    }

    private sealed record StateKey(string Region, object Key);
}
