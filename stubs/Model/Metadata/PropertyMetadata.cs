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
        this.IsReadOnly = !propertyInfo.CanWrite || propertyInfo.GetCustomAttribute<ReadOnlyAttribute>(true)?.IsReadOnly == true;
        if (this.IsReadOnly)
        {
            this.AddTag("IsReadOnly");
        }
    }

    /// <summary>
    /// Gets the reflected property.
    /// </summary>
    public PropertyInfo PropertyInfo { get; }

    /// <summary>
    /// Gets a value indicating whether the property cannot be written.
    /// </summary>
    public bool IsReadOnly { get; }

    /// <inheritdoc />
    public override object? GetValue(object? instance) => this.PropertyInfo.GetValue(instance);

    /// <inheritdoc />
    public override void SetValue(object instance, object? value) => this.PropertyInfo.SetValue(instance, value);
}
