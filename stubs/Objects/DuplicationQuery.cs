// Stand-in for the platform: request to duplicate an entity tree.
namespace Lordetro.Em2s.Configuration.Common;

/// <summary>
/// Duplicates the tree rooted at <see cref="Id"/>, optionally under another parent.
/// </summary>
public class DuplicationQuery
{
    /// <summary>
    /// Gets or sets the id of the root entity to duplicate.
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// Gets or sets the parent of the copy; null keeps the source's parent.
    /// </summary>
    public Guid? ParentId { get; set; }
}
