// Stand-in for the platform: properties other modules attach to entities of a given type.
using System.Runtime.Serialization;

namespace FendaVia.Em2s;

/// <summary>
/// Base of the attached properties; a concrete one derives from <see cref="AttachedProperty{TEntity}"/>.
/// </summary>
[DataContract(Name = "AttachedProperty", Namespace = "http://schemas.fendavia.com/em2s/1.0.0")]
public abstract class AttachedProperty
{
}

/// <summary>
/// An attached property for entities of type <typeparamref name="TEntity"/> and its subclasses.
/// </summary>
/// <typeparam name="TEntity">The entity type.</typeparam>
[DataContract(Name = "AttachedPropertyOf{0}", Namespace = "http://schemas.fendavia.com/em2s/1.0.0")]
public abstract class AttachedProperty<TEntity> : AttachedProperty
    where TEntity : IEntityBase
{
}
