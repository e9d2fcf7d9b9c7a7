// Stand-in for the platform: copies the persisted member values of one object onto another.
using System.Reflection;

namespace FendaVia.Em2s;

/// <summary>
/// Configuration copy helpers.
/// </summary>
public static class ConfigurationHelper
{
    /// <summary>
    /// Copies every member carrying [DataMember] or [ConfigurationPersistable], the identifier
    /// excepted, from the source onto the target (the target's type or a base of it).
    /// </summary>
    public static void ApplyDataMemberOrConfigurationPersistableValues(object target, object source)
    {
        ArgumentNullException.ThrowIfNull(target);
        ArgumentNullException.ThrowIfNull(source);
        CopyPropertyValues(target, source, ConfigurationPersistableObjectVisitorContext.Instance.ShouldVisit);
    }

    /// <summary>
    /// Copies the properties of the target's type that <paramref name="include"/> keeps, the
    /// identifier excepted and only those the source's type has too, then links the target's
    /// embedded entities.
    /// </summary>
    internal static void CopyPropertyValues(object target, object source, Func<PropertyInfo, bool> include)
    {
        var sourceType = source.GetType();
        foreach (var property in ReflectionHelper.GetProperties(target.GetType()).Where(include))
        {
            if (property.Name == nameof(IObjectBase.Id) || property.DeclaringType is null || !property.DeclaringType.IsAssignableFrom(sourceType))
            {
                continue;
            }

            ReflectionHelper.CopyPropertyValue(property, source, target);
        }

        (target as EntityBase)?.LinkEmbeddedEntities();
    }
}
