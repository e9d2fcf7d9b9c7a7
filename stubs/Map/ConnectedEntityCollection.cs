// Stand-in for the platform: the entities an edge is connected to, kept as entity references.
using System.Collections;

namespace FendaVia.Em2s.Core.Connectors;

/// <summary>
/// A live view of entities over a list of entity references: adding an entity adds a reference to it,
/// and reading yields the referenced instances. The owner persists the reference list (a data member),
/// so what is stored is the referenced ids, not copies of the entities. A reference that comes back from
/// the store without its instance is resolved through the owner's resolver when read; references that
/// stay unresolved are left out of enumeration and <see cref="Count"/>.
/// </summary>
/// <typeparam name="T">The type of the connected entities.</typeparam>
public sealed class ConnectedEntityCollection<T> : IReadOnlyCollection<T>
    where T : EntityBase
{
    private readonly Func<List<EntityReference<T>>> references;
    private readonly Func<Guid, T?>? resolve;

    /// <summary>
    /// Creates the view over the reference list the owner holds (read on every access, so the owner may replace it).
    /// </summary>
    /// <param name="references">Gets the owner's reference list.</param>
    /// <param name="resolve">Finds a stored entity by id, for references read back without their instance (may be null).</param>
    public ConnectedEntityCollection(Func<List<EntityReference<T>>> references, Func<Guid, T?>? resolve = null)
    {
        this.references = references ?? throw new ArgumentNullException(nameof(references));
        this.resolve = resolve;
    }

    /// <summary>
    /// The number of connected entities whose instance is resolved.
    /// </summary>
    public int Count => this.Instances().Count();

    /// <summary>
    /// Adds a reference to <paramref name="entity"/>, unless it is already connected (same id).
    /// </summary>
    public void Add(T entity)
    {
        ArgumentNullException.ThrowIfNull(entity);
        var list = this.references();
        if (list.Any(r => r is not null && r.Id == entity.Id))
        {
            return;
        }

        list.Add(new EntityReference<T> { Instance = entity });
    }

    /// <summary>
    /// Adds references to every entity of <paramref name="entities"/> (the sequence is copied first, so it may be this collection).
    /// </summary>
    public void AddRange(IEnumerable<T> entities)
    {
        ArgumentNullException.ThrowIfNull(entities);
        foreach (var entity in entities.ToArray())
        {
            this.Add(entity);
        }
    }

    /// <summary>
    /// Removes every reference.
    /// </summary>
    public void Clear() => this.references().Clear();

    /// <inheritdoc />
    public IEnumerator<T> GetEnumerator() => this.Instances().GetEnumerator();

    /// <inheritdoc />
    IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();

    private IEnumerable<T> Instances()
    {
        var instances = new List<T>();
        foreach (var reference in this.references())
        {
            if (reference is null)
            {
                continue;
            }

            if (reference.Instance is null && reference.Id is { } id && this.resolve?.Invoke(id) is { } resolved)
            {
                reference.Instance = resolved;
            }

            if (reference.Instance is not null)
            {
                instances.Add(reference.Instance);
            }
        }

        return instances;
    }
}
