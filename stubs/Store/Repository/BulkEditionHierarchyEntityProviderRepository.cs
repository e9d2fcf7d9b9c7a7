// Stand-in for the platform: hierarchy queries of the bulk edition over the in-memory store.
namespace FendaVia.Em2s.Configuration.Data;

/// <summary>
/// <see cref="IBulkEditionHierarchyEntityProviderRepository"/> over the current version (or the last one when none is open).
/// </summary>
internal sealed class BulkEditionHierarchyEntityProviderRepository : IBulkEditionHierarchyEntityProviderRepository
{
    private readonly ConfigurationStore store;

    /// <summary>
    /// Initializes a new instance of the <see cref="BulkEditionHierarchyEntityProviderRepository"/> class.
    /// </summary>
    public BulkEditionHierarchyEntityProviderRepository(ConfigurationStore store)
    {
        this.store = store;
    }

    /// <inheritdoc />
    public Task<DescendentEntitiesIdsResult> GetAllDescendentEntitiesIdsAsync(IEnumerable<Type> types, Guid? hierarchyEntityId, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(types);
        cancellationToken.ThrowIfCancellationRequested();
        var searched = types.ToHashSet();

        var ids = this.store.Read(versions =>
        {
            // The current version, when there is one, is the last version.
            var version = ConfigurationStore.Last(versions);
            if (version is null)
            {
                return new List<Guid>();
            }

            // Walks down from the node (or from the top when none is given) through ParentId links.
            var childrenByParent = version.Entities.Values.ToLookup(e => e.ParentId);
            var found = new List<Guid>();
            var visited = new HashSet<Guid>();
            var pending = new Queue<IEntityBase>(hierarchyEntityId is { } root ? childrenByParent[root] : childrenByParent[null]);
            while (pending.Count > 0)
            {
                var entity = pending.Dequeue();
                if (!visited.Add(entity.Id))
                {
                    continue;
                }

                if (searched.Contains(entity.GetType()))
                {
                    found.Add(entity.Id);
                }

                foreach (var child in childrenByParent[entity.Id])
                {
                    pending.Enqueue(child);
                }
            }

            // Entities whose parent is missing are reached only by a whole-version search.
            if (hierarchyEntityId is null)
            {
                found.AddRange(version.Entities.Values.Where(e => !visited.Contains(e.Id) && searched.Contains(e.GetType())).Select(e => e.Id));
            }

            return found;
        });

        return Task.FromResult(new DescendentEntitiesIdsResult(ids));
    }
}
