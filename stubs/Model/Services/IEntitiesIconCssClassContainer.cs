// Stand-in for the platform: the registry of icon CSS classes per entity type.
namespace FendaVia.Em2s;

/// <summary>
/// Icon CSS classes registered per entity type; a type without its own class uses the nearest
/// registered base class or interface.
/// </summary>
public interface IEntitiesIconCssClassContainer
{
    /// <summary>
    /// Registers the icon class of an entity type (replacing an earlier one).
    /// </summary>
    void RegisterIconCssClass(Type entityType, string cssClass);

    /// <summary>
    /// Gets the icon class of an entity type, or null.
    /// </summary>
    string? GetIconCssClass(Type entityType);

    /// <summary>
    /// Gets the icon class of an entity, or null.
    /// </summary>
    string? GetIconCssClass(IEntityBase entity);
}
