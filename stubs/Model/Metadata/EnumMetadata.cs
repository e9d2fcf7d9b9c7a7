// Stand-in for the platform: metadata of a model enumeration.
using System.Reflection;

namespace FendaVia.Em2s.Metadata;

/// <summary>
/// Metadata of an enumeration; its members are the enum values.
/// </summary>
public class EnumMetadata : TypeMetadataBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="EnumMetadata"/> class.
    /// </summary>
    public EnumMetadata(Type clrType, Func<Type, TypeMetadataBase> typeResolver)
        : base(clrType, typeResolver)
    {
        if (!clrType.IsEnum)
        {
            throw new ArgumentException($"{clrType.FullName} is not an enum.", nameof(clrType));
        }
    }

    /// <inheritdoc />
    protected override IReadOnlyList<MemberMetadata> BuildMembers()
    {
        return this.ClrType.GetFields(BindingFlags.Public | BindingFlags.Static)
            .Select(f => (MemberMetadata)new EnumValueMetadata(f, this))
            .ToArray();
    }
}
