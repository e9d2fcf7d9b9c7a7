// Stand-in for the platform: a collection of references to entities of one type.
using System.Runtime.Serialization;

namespace FendaVia.Em2s;

/// <summary>
/// A list of references to entities of type <typeparamref name="T"/>.
/// </summary>
/// <typeparam name="T">The referenced entity type.</typeparam>
[CollectionDataContract(Name = "EntityCollectionOf{0}", Namespace = "http://schemas.fendavia.com/em2s/1.0.0")]
public class EntityCollection<T> : List<EntityReference<T>>
    where T : class, IEntityBase
{
    /// <summary>
    /// Adds a reference to an entity.
    /// </summary>
    public void Add(T entity)
    {
        ArgumentNullException.ThrowIfNull(entity);
        this.Add(new EntityReference<T>(entity));
    }

    /// <summary>
    /// Adds a reference to each entity.
    /// </summary>
    public void AddRange(IEnumerable<T> entities)
    {
        ArgumentNullException.ThrowIfNull(entities);
        foreach (var entity in entities)
        {
            this.Add(entity);
        }
    }

    /// <summary>
    /// Gets the referenced ids, in order.
    /// </summary>
    public IEnumerable<Guid> Ids => this.Where(r => r?.Id is not null).Select(r => r.Id!.Value);
}
