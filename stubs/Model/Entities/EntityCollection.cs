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
}
