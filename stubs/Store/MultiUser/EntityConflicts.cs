// Stand-in for the platform: finds multi-user conflicts in a version's change log.
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Metadata;
using Lordetro.Em2s.Configuration.Common;

namespace FendaVia.Em2s.Configuration.MultiUser;

/// <summary>
/// Multi-user conflicts, kept plain: an entity is in conflict when more than one user (identity) changed
/// it in the same version. The conflict lasts as long as the version's change log.
/// </summary>
internal static class EntityConflicts
{
    /// <summary>
    /// Finds the conflicts of a version (call under the store's lock).
    /// </summary>
    /// <param name="version">The version.</param>
    /// <param name="fromAutoConfiguration">True: only conflicts involving an automatic configuration change; false: only the
    /// others; null: all.</param>
    public static IEnumerable<EntityConflict> Find(StoredVersion version, bool? fromAutoConfiguration)
    {
        return version.Modifications
            .GroupBy(m => m.EntityId)
            .Where(g => g.Select(m => m.UserIdentity).Distinct().Count() > 1)
            .Select(g => new EntityConflict(g.Key, g.ToArray()))
            .Where(c => fromAutoConfiguration is null || c.FromAutoConfiguration == fromAutoConfiguration.Value);
    }
}

/// <summary>
/// The changes of one conflicted entity, oldest first.
/// </summary>
/// <param name="EntityId">The entity.</param>
/// <param name="Modifications">Its changes.</param>
internal sealed record EntityConflict(Guid EntityId, IReadOnlyList<EntityModification> Modifications)
{
    /// <summary>
    /// Gets a value indicating whether one of the changes came from an automatic configuration.
    /// </summary>
    public bool FromAutoConfiguration => this.Modifications.Any(m => m.Context == ConfigurationUserContext.AutoConfiguration);

    /// <summary>
    /// Builds the differential seen by <paramref name="userIdentity"/> (call under the store's lock).
    /// </summary>
    public EntityDifferential ToDifferential(StoredVersion version, string userIdentity, IModelMetadata modelMetadata)
    {
        var last = this.Modifications[^1];
        var userLast = this.Modifications.LastOrDefault(m => m.UserIdentity == userIdentity);
        version.Entities.TryGetValue(this.EntityId, out var stored);
        var named = stored ?? this.Modifications.LastOrDefault(m => m.Snapshot is not null)?.Snapshot;

        return new EntityDifferential
        {
            EntityId = this.EntityId,
            EntityName = named?.Name,
            DataContractFullName = modelMetadata.GetTypeMetadata(last.EntityType)?.DataContractFullName ?? last.EntityType.FullName,
            UserName = userIdentity,
            UserVersion = userLast?.Snapshot is { } mine ? EntitySnapshots.Copy(mine) : null,
            CurrentVersion = stored is null ? null : EntitySnapshots.Copy(stored),
            OtherUserNames = this.Modifications.Select(m => m.UserIdentity).Where(u => u != userIdentity).Distinct().ToArray(),
            FromAutoConfiguration = this.FromAutoConfiguration,
            LastModificationTime = last.Time,
        };
    }
}
