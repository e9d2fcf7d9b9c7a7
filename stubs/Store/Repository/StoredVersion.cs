// Stand-in for the platform: one version in the in-memory store, with its entities and its change log.
using FendaVia.Em2s.Configuration.MultiUser;

namespace FendaVia.Em2s.Configuration;

/// <summary>
/// A version held by <see cref="ConfigurationStore"/>. Only touched under the store's lock.
/// </summary>
internal sealed class StoredVersion
{
    /// <summary>
    /// Initializes a new instance of the <see cref="StoredVersion"/> class.
    /// </summary>
    public StoredVersion(ConfigurationVersion version, Dictionary<Guid, IEntityBase> entities)
    {
        this.Version = version;
        this.Entities = entities;
    }

    /// <summary>
    /// Gets the version (the store's own instance).
    /// </summary>
    public ConfigurationVersion Version { get; }

    /// <summary>
    /// Gets the entity snapshots by id.
    /// </summary>
    public Dictionary<Guid, IEntityBase> Entities { get; }

    /// <summary>
    /// Gets the changes made in this version, oldest first.
    /// </summary>
    public List<EntityModification> Modifications { get; } = new();
}
