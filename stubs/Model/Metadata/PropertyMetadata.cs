// Stand-in for the platform: metadata of a property of a model type.
using System.ComponentModel;
using System.Reflection;

using Lordetro;

namespace FendaVia.Em2s.Metadata;

/// <summary>
/// Metadata of a property.
/// </summary>
public class PropertyMetadata : MemberMetadata
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PropertyMetadata"/> class.
    /// </summary>
    public PropertyMetadata(PropertyInfo propertyInfo, TypeMetadataBase declaringType)
        : base(propertyInfo, ArgumentValidation.PassThroughNonNull(propertyInfo).PropertyType, declaringType)
    {
        this.PropertyInfo = propertyInfo;
        if (!propertyInfo.CanWrite || propertyInfo.GetCustomAttribute<ReadOnlyAttribute>(true)?.IsReadOnly == true)
        {
            this.AddTag("IsReadOnly");
        }
    }

    /// <summary>
    /// Gets the reflected property.
    /// </summary>
    public PropertyInfo PropertyInfo { get; }

    /// <inheritdoc />
    public override object? GetValue(object? instance) => this.PropertyInfo.GetValue(instance);

    /// <summary>
    /// Writes the property's value on an instance.
    /// </summary>
    public void SetValue(object instance, object? value) => this.PropertyInfo.SetValue(instance, value);
}
