// Stand-in for the platform: in-memory registry of icon CSS classes per entity type.
using System.Collections.Concurrent;

namespace FendaVia.Em2s;

/// <summary>
/// Thread-safe dictionary of icon classes by type.
/// </summary>
public sealed class EntitiesIconCssClassContainer : IEntitiesIconCssClassContainer
{
    private readonly ConcurrentDictionary<Type, string> classes = new();

    /// <inheritdoc />
    public void RegisterIconCssClass(Type entityType, string cssClass)
    {
        ArgumentNullException.ThrowIfNull(entityType);
        ArgumentException.ThrowIfNullOrWhiteSpace(cssClass);
        this.classes[entityType] = cssClass;
    }

    /// <inheritdoc />
    public string? GetIconCssClass(Type entityType)
    {
        if (entityType is null)
        {
            return null;
        }

        for (var current = entityType; current is not null; current = current.BaseType)
        {
            if (this.classes.TryGetValue(current, out var cssClass))
            {
                return cssClass;
            }
        }

        return entityType.GetInterfaces()
            .Select(i => this.classes.TryGetValue(i, out var cssClass) ? cssClass : null)
            .FirstOrDefault(c => c is not null);
    }

    /// <inheritdoc />
    public string? GetIconCssClass(IEntityBase entity) => entity is null ? null : this.GetIconCssClass(entity.GetType());
}
