// Stand-in for the platform: the elements that depend on one entity.
namespace Lordetro.Em2s.Configuration.Common;

/// <summary>
/// The entities (<see cref="Entities"/>) and other elements (<see cref="Others"/>) depending on one entity.
/// </summary>
public sealed class EntityDependencyResult
{
    /// <summary>
    /// Initializes a new instance of the <see cref="EntityDependencyResult"/> class.
    /// </summary>
    public EntityDependencyResult(Guid id, string? name, IEnumerable<EntityDependencyAdditionalResult> entities, IEnumerable<EntityDependencyAdditionalResult> others)
    {
        this.Id = id;
        this.Name = name;
        this.Entities = (entities ?? Array.Empty<EntityDependencyAdditionalResult>()).ToArray();
        this.Others = (others ?? Array.Empty<EntityDependencyAdditionalResult>()).ToArray();
    }

    /// <summary>
    /// Gets the id of the entity depended on.
    /// </summary>
    public Guid Id { get; }

    /// <summary>
    /// Gets its name.
    /// </summary>
    public string? Name { get; }

    /// <summary>
    /// Gets the referencing entities.
    /// </summary>
    public IReadOnlyCollection<EntityDependencyAdditionalResult> Entities { get; }

    /// <summary>
    /// Gets the other depending elements.
    /// </summary>
    public IReadOnlyCollection<EntityDependencyAdditionalResult> Others { get; }
}
