// Stand-in for the platform: applies [DefaultValue] attributes through reflection.
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;

namespace FendaVia.Em2s.Configuration;

/// <summary>
/// Sets members carrying <see cref="DefaultValueAttribute"/>, converting the declared value to the
/// member type; nested data contract objects already present are processed too.
/// </summary>
public sealed class DefaultValueProcessor : IDefaultValueProcessor
{
    /// <inheritdoc />
    public void ApplyDefaultValues(object instance)
    {
        ArgumentNullException.ThrowIfNull(instance);
        this.Apply(instance, new HashSet<object>(ReferenceEqualityComparer.Instance));
    }

    private static object? Convert(object? value, Type targetType)
    {
        var type = Nullable.GetUnderlyingType(targetType) ?? targetType;
        return value is null || type.IsInstanceOfType(value) ? value : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    private void Apply(object instance, HashSet<object> visited)
    {
        if (!visited.Add(instance))
        {
            return;
        }

        foreach (var property in ReflectionHelper.GetProperties(instance.GetType()))
        {
            var attribute = property.GetCustomAttribute<DefaultValueAttribute>(true);
            if (attribute is not null && property.SetMethod is not null)
            {
                property.SetValue(instance, Convert(attribute.Value, property.PropertyType));
                continue;
            }

            if (property.GetMethod is null || property.PropertyType.IsValueType || property.PropertyType == typeof(string)
                || !property.IsDataMember())
            {
                continue;
            }

            var value = property.GetValue(instance);
            if (value is not null && value is not IEntityReference && value is not IEntityBase && value is not System.Collections.IEnumerable
                && value.GetType().GetCustomAttribute<DataContractAttribute>(true) is not null)
            {
                this.Apply(value, visited);
            }
        }
    }
}
