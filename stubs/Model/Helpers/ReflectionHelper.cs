// Stand-in for the platform: reflection helpers over properties and instantiation.
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;
using FendaVia.Em2s.Metadata;

namespace FendaVia.Em2s;

/// <summary>
/// Reflection helpers used across the model.
/// </summary>
public static class ReflectionHelper
{
    private const BindingFlags InstanceMembers = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;

    // Read on every entity walk, copy and deserialization: each type is reflected once.
    private static readonly ConcurrentDictionary<Type, IReadOnlyList<PropertyInfo>> PropertiesByType = new();

    /// <summary>
    /// Gets every instance property of a type (public or not, inherited included), most derived
    /// first; a property hidden by a derived one is listed once, as the derived one.
    /// </summary>
    public static IEnumerable<PropertyInfo> GetProperties(Type type)
    {
        ArgumentNullException.ThrowIfNull(type);
        return PropertiesByType.GetOrAdd(type, CollectProperties);
    }

    /// <summary>
    /// Creates an instance through the parameterless constructor, public or not.
    /// </summary>
    public static object Instantiate(Type type)
    {
        ArgumentNullException.ThrowIfNull(type);
        if (type.IsAbstract || type.IsInterface)
        {
            throw new ArgumentException($"{type.FullName} cannot be instantiated.", nameof(type));
        }

        return Activator.CreateInstance(type, nonPublic: true)!;
    }

    /// <summary>
    /// Gets the property whose data member name is the given one (exact case first, then ignoring
    /// case), or null.
    /// </summary>
    public static PropertyInfo? GetPropertyFromDataMemberName(Type type, string dataMemberName)
    {
        ArgumentNullException.ThrowIfNull(type);
        if (string.IsNullOrEmpty(dataMemberName))
        {
            return null;
        }

        var dataMembers = GetProperties(type).Where(p => MetadataHelper.GetDataMemberName(p) is not null).ToArray();
        return dataMembers.FirstOrDefault(p => MetadataHelper.GetDataMemberName(p) == dataMemberName)
            ?? dataMembers.FirstOrDefault(p => string.Equals(MetadataHelper.GetDataMemberName(p), dataMemberName, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Copies one property value from a source to a target; a get-only list or dictionary is
    /// refilled in place.
    /// </summary>
    public static void CopyPropertyValue(PropertyInfo property, object source, object target)
    {
        ArgumentNullException.ThrowIfNull(property);
        var value = property.GetValue(source);
        if (property.SetMethod is not null)
        {
            property.SetValue(target, value);
            return;
        }

        switch (property.GetValue(target))
        {
            case IDictionary targetDictionary when value is IDictionary sourceDictionary && !ReferenceEquals(targetDictionary, sourceDictionary):
                targetDictionary.Clear();
                foreach (DictionaryEntry entry in sourceDictionary)
                {
                    targetDictionary[entry.Key] = entry.Value;
                }

                break;
            case IList targetList when value is IEnumerable sourceItems && !ReferenceEquals(targetList, value):
                var items = sourceItems.Cast<object?>().ToList();
                targetList.Clear();
                foreach (var item in items)
                {
                    targetList.Add(item);
                }

                break;
        }
    }

    private static IReadOnlyList<PropertyInfo> CollectProperties(Type type)
    {
        var names = new HashSet<string>(StringComparer.Ordinal);
        var result = new List<PropertyInfo>();
        for (var current = type; current is not null && current != typeof(object); current = current.BaseType)
        {
            foreach (var property in current.GetProperties(InstanceMembers))
            {
                if (property.GetIndexParameters().Length == 0 && !IsPrivateBaseMember(property, type) && names.Add(property.Name))
                {
                    result.Add(property);
                }
            }
        }

        return result.AsReadOnly();
    }

    private static bool IsPrivateBaseMember(PropertyInfo property, Type type)
    {
        // A private property of a base class is kept only when it is a data member (serialized).
        var accessor = property.GetMethod ?? property.SetMethod;
        return property.DeclaringType != type && accessor is not null && accessor.IsPrivate
            && MetadataHelper.GetDataMemberName(property) is null;
    }
}
