// Stand-in for the platform: tells which attached property types extend an entity type.
namespace FendaVia.Em2s;

/// <summary>
/// Extension points of entity types.
/// </summary>
public interface IEntityExtensionService
{
    /// <summary>
    /// Gets the concrete attached property types of the model that apply to the entity type
    /// (declared for it or for one of its base types / interfaces).
    /// </summary>
    IEnumerable<Type> GetAttachedPropertiesTypes(Type entityType);
}
