// Stand-in for the platform: finds the ids of the entities of given types below a node of the current version.
namespace FendaVia.Em2s.Configuration.Data;

/// <summary>
/// Hierarchy queries for the bulk edition.
/// </summary>
public interface IBulkEditionHierarchyEntityProviderRepository
{
    /// <summary>
    /// Gets the ids of the entities whose type is one of <paramref name="types"/> and that descend from
    /// <paramref name="hierarchyEntityId"/> (any depth; null: the whole version).
    /// </summary>
    Task<DescendentEntitiesIdsResult> GetAllDescendentEntitiesIdsAsync(IEnumerable<Type> types, Guid? hierarchyEntityId, CancellationToken cancellationToken);
}
