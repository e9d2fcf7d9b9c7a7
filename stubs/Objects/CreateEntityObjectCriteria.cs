// Stand-in for the platform: what a configuration repository needs to create a new entity.
namespace FendaVia.Em2s;

/// <summary>
/// Asks a configuration repository for a new entity of a type, under an optional parent, with an
/// optional name.
/// </summary>
public sealed class CreateEntityObjectCriteria
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CreateEntityObjectCriteria"/> class.
    /// </summary>
    public CreateEntityObjectCriteria(Type type, Guid? parentId, string? name = null)
    {
        ArgumentNullException.ThrowIfNull(type);
        if (!typeof(IEntityBase).IsAssignableFrom(type))
        {
            throw new ArgumentException($"{type.FullName} is not an entity type.", nameof(type));
        }

        this.Type = type;
        this.ParentId = parentId;
        this.Name = name;
    }

    /// <summary>
    /// Gets the CLR type of the entity to create.
    /// </summary>
    public Type Type { get; }

    /// <summary>
    /// Gets the parent id, if any.
    /// </summary>
    public Guid? ParentId { get; }

    /// <summary>
    /// Gets the name given to the new entity, if any.
    /// </summary>
    public string? Name { get; }
}
