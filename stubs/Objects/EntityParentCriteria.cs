// Stand-in for the platform: parent condition of an entity search.
namespace FendaVia.Em2s;

/// <summary>
/// Restricts an entity search to the children of one parent; a null id means top-level entities.
/// </summary>
public sealed class EntityParentCriteria
{
    /// <summary>
    /// Gets or sets the parent id.
    /// </summary>
    public Guid? ParentId { get; set; }
}
