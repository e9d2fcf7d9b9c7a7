// Stand-in for the platform: metadata of one value of a model enumeration.
using System.Reflection;

using Lordetro;

namespace FendaVia.Em2s.Metadata;

/// <summary>
/// Metadata of an enum value; <see cref="GetValue"/> returns the boxed enum value.
/// </summary>
public class EnumValueMetadata : MemberMetadata
{
    /// <summary>
    /// Initializes a new instance of the <see cref="EnumValueMetadata"/> class.
    /// </summary>
    public EnumValueMetadata(FieldInfo field, TypeMetadataBase declaringType)
        : base(field, ArgumentValidation.PassThroughNonNull(field).FieldType, declaringType)
    {
        this.Field = field;
    }

    /// <summary>
    /// Gets the reflected enum field.
    /// </summary>
    public FieldInfo Field { get; }

    /// <inheritdoc />
    public override object? GetValue(object? instance) => this.Field.GetValue(null);

    /// <inheritdoc />
    public override void SetValue(object instance, object? value)
        => throw new InvalidOperationException($"The enum value {this.Field.Name} cannot be written.");
}
