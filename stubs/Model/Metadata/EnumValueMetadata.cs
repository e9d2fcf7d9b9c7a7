// Stand-in for the platform: metadata of one value of a model enumeration.
using System.Reflection;

using Lordetro;

namespace FendaVia.Em2s.Metadata;

/// <summary>
/// Metadata of an enum value; <see cref="GetValue"/> returns the boxed enum value.
/// </summary>
public class EnumValueMetadata : MemberMetadata
{
    private readonly FieldInfo field;

    /// <summary>
    /// Initializes a new instance of the <see cref="EnumValueMetadata"/> class.
    /// </summary>
    public EnumValueMetadata(FieldInfo field, TypeMetadataBase declaringType)
        : base(field, ArgumentValidation.PassThroughNonNull(field).FieldType, declaringType)
    {
        this.field = field;
    }

    /// <inheritdoc />
    public override object? GetValue(object? instance) => this.field.GetValue(null);
}
