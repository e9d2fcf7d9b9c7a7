// Stand-in for the platform: metadata of a member of a model type (data member or enum value).
using System.ComponentModel.DataAnnotations;
using System.Reflection;

using Lordetro;

namespace FendaVia.Em2s.Metadata;

/// <summary>
/// Metadata of a member: CLR and data member names, display name, type and value access.
/// </summary>
public abstract class MemberMetadata : MetadataBase
{
    private readonly Lazy<TypeMetadataBase> type;

    /// <summary>
    /// Initializes a new instance of the <see cref="MemberMetadata"/> class.
    /// </summary>
    protected MemberMetadata(MemberInfo memberInfo, Type memberType, TypeMetadataBase declaringType)
        : base(ArgumentValidation.PassThroughNonNull(memberInfo).Name, MetadataHelper.GetDisplayName(memberInfo))
    {
        ArgumentNullException.ThrowIfNull(memberType);
        ArgumentNullException.ThrowIfNull(declaringType);
        this.DataMemberName = MetadataHelper.GetDataMemberName(memberInfo);
        this.type = new Lazy<TypeMetadataBase>(() => declaringType.ResolveType(memberType));
        this.IsEntityReference = typeof(IEntityReference).IsAssignableFrom(memberType);
        this.IsConfigurationPersistable = memberInfo.GetCustomAttribute<ConfigurationPersistableAttribute>(true) is not null;
        this.IsRequired = memberInfo.GetCustomAttribute<RequiredAttribute>(true) is not null;
        if (this.IsRequired)
        {
            this.AddTag("IsRequired");
        }
    }

    /// <summary>
    /// Gets the data member name, or null when the member is no data member.
    /// </summary>
    public string? DataMemberName { get; }

    /// <summary>
    /// Gets the metadata of the member's type (a model entry, or a standalone one for other types).
    /// </summary>
    public TypeMetadataBase Type => this.type.Value;

    /// <summary>
    /// Gets a value indicating whether the member holds an entity reference.
    /// </summary>
    public bool IsEntityReference { get; }

    /// <summary>
    /// Gets a value indicating whether the member carries [ConfigurationPersistable].
    /// </summary>
    public bool IsConfigurationPersistable { get; }

    /// <summary>
    /// Gets a value indicating whether the member carries [Required].
    /// </summary>
    public bool IsRequired { get; }

    /// <summary>
    /// Reads the member's value on an instance (null for a static member).
    /// </summary>
    public abstract object? GetValue(object? instance);
}
