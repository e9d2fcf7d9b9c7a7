// Stand-in for the platform: small reflection extension methods used by the module.
using System.Reflection;
using System.Runtime.Serialization;

namespace FendaVia.Em2s;

/// <summary>
/// Extension methods over types, properties, objects and sequences.
/// </summary>
public static class TypeExtensions
{
    /// <summary>
    /// Gets a value indicating whether the type is <see cref="Nullable{T}"/>.
    /// </summary>
    public static bool IsNullable(this Type type)
        => type is not null && Nullable.GetUnderlyingType(type) is not null;

    /// <summary>
    /// Gets a value indicating whether the instance's type carries the attribute.
    /// </summary>
    public static bool HasAttribute<TAttribute>(this object instance, bool inherit)
        where TAttribute : Attribute
    {
        ArgumentNullException.ThrowIfNull(instance);
        var type = instance as Type ?? instance.GetType();
        return type.GetCustomAttribute<TAttribute>(inherit) is not null;
    }

    /// <summary>
    /// Gets a value indicating whether the property carries [DataMember].
    /// </summary>
    public static bool IsDataMember(this PropertyInfo property)
        => property is not null && property.GetCustomAttribute<DataMemberAttribute>(true) is not null;

    /// <summary>
    /// Gets the data member properties of a type, inherited ones included.
    /// </summary>
    public static IEnumerable<PropertyInfo> GetDataMemberProperties(this Type type)
        => ReflectionHelper.GetProperties(type).Where(p => p.IsDataMember());

    /// <summary>
    /// Gets the non-null values of the instance's properties whose type is <typeparamref name="T"/> or derives from it.
    /// </summary>
    public static IEnumerable<T> GetPropertiesInstances<T>(this object instance)
    {
        ArgumentNullException.ThrowIfNull(instance);
        return EntityReflectionHelpers.GetProperties<T>(instance)
            .Where(p => p.GetMethod is not null)
            .Select(p => p.GetValue(instance))
            .OfType<T>()
            .ToArray();
    }

    /// <summary>
    /// Runs an action on each item.
    /// </summary>
    public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
    {
        ArgumentNullException.ThrowIfNull(items);
        ArgumentNullException.ThrowIfNull(action);
        foreach (var item in items)
        {
            action(item);
        }
    }
}
