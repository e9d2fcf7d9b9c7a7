// Stand-in for the platform: the in-memory configuration database (versions and, per version, entity snapshots).
namespace FendaVia.Em2s.Configuration;

/// <summary>
/// The in-memory configuration store (one per process). Every access goes through <see cref="Read{T}"/>
/// or <see cref="Write{T}"/>, which hold the store's lock.
/// </summary>
internal sealed class ConfigurationStore
{
    private readonly object sync = new();
    private readonly List<StoredVersion> versions = new();

    /// <summary>
    /// Runs a read under the lock.
    /// </summary>
    public T Read<T>(Func<IReadOnlyList<StoredVersion>, T> read)
    {
        lock (this.sync)
        {
            return read(this.versions);
        }
    }

    /// <summary>
    /// Runs a change under the lock.
    /// </summary>
    public T Write<T>(Func<List<StoredVersion>, T> write)
    {
        lock (this.sync)
        {
            return write(this.versions);
        }
    }

    /// <summary>
    /// Finds a version by id in the given list.
    /// </summary>
    public static StoredVersion? Find(IReadOnlyList<StoredVersion> versions, int id)
    {
        return versions.FirstOrDefault(v => v.Version.Id == id);
    }

    /// <summary>
    /// Gets the last version (highest id) of the given list, or null.
    /// </summary>
    public static StoredVersion? Last(IReadOnlyList<StoredVersion> versions)
    {
        return versions.MaxBy(v => v.Version.Id);
    }

    /// <summary>
    /// Gets the current version of the given list: the last one, when it has no end date.
    /// </summary>
    public static StoredVersion? Current(IReadOnlyList<StoredVersion> versions)
    {
        var last = Last(versions);
        return last is not null && last.Version.EndDate is null ? last : null;
    }
}
