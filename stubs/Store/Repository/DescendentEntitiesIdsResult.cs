// Stand-in for the platform: the ids found by a hierarchy query.
namespace FendaVia.Em2s.Configuration.Data;

/// <summary>
/// Ids of descendant entities.
/// </summary>
/// <param name="DescendentEntitiesIds">The ids found.</param>
public sealed record DescendentEntitiesIdsResult(IReadOnlyCollection<Guid> DescendentEntitiesIds)
{
    /// <summary>
    /// Gets a value indicating whether nothing was found.
    /// </summary>
    public bool IsEmpty => this.DescendentEntitiesIds.Count == 0;
}
