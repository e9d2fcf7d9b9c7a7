// Stand-in for the platform: says which members an object walk visits (persisted ones).
using System.Reflection;

namespace FendaVia.Em2s;

/// <summary>
/// Object walk over the members the configuration persists: [DataMember] or [ConfigurationPersistable].
/// </summary>
public sealed class ConfigurationPersistableObjectVisitorContext
{
    private ConfigurationPersistableObjectVisitorContext()
    {
    }

    /// <summary>
    /// Gets the single instance.
    /// </summary>
    public static ConfigurationPersistableObjectVisitorContext Instance { get; } = new();

    /// <summary>
    /// Gets a value indicating whether the walk visits this property.
    /// </summary>
    public bool ShouldVisit(PropertyInfo property)
    {
        ArgumentNullException.ThrowIfNull(property);
        return property.GetMethod is not null
            && (property.IsDataMember() || property.GetCustomAttribute<ConfigurationPersistableAttribute>(true) is not null);
    }
}
