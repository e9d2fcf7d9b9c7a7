// Stand-in for the platform: reflection helpers specific to entities.
using System.Reflection;

namespace FendaVia.Em2s;

/// <summary>
/// Reflection helpers over entities.
/// </summary>
public static class EntityReflectionHelpers
{
    /// <summary>
    /// Gets the properties of the entity whose type is <typeparamref name="T"/> or derives from it.
    /// </summary>
    public static IEnumerable<PropertyInfo> GetProperties<T>(object entity)
    {
        ArgumentNullException.ThrowIfNull(entity);
        return ReflectionHelper.GetProperties(entity.GetType()).Where(p => typeof(T).IsAssignableFrom(p.PropertyType));
    }

    /// <summary>
    /// Gets a value indicating whether the type is an entity reference.
    /// </summary>
    public static bool IsReference(Type type) => type is not null && typeof(IEntityReference).IsAssignableFrom(type);
}
