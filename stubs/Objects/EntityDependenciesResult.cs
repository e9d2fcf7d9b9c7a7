// Stand-in for the platform: everything that depends on an entity tree.
namespace Lordetro.Em2s.Configuration.Common;

/// <summary>
/// The dependencies found for an entity and its descendants; empty when nothing depends on them.
/// </summary>
public sealed class EntityDependenciesResult
{
    /// <summary>
    /// Initializes a new instance of the <see cref="EntityDependenciesResult"/> class.
    /// </summary>
    public EntityDependenciesResult(IEnumerable<EntityDependencyResult> dependencies)
    {
        this.Dependencies = (dependencies ?? Array.Empty<EntityDependencyResult>()).ToArray();
    }

    /// <summary>
    /// Gets the dependencies, one per entity depended on.
    /// </summary>
    public IReadOnlyCollection<EntityDependencyResult> Dependencies { get; }
}
