// Stand-in for the platform: metadata of one model type (class, interface or enum).
using System.Reflection;
using System.Text.RegularExpressions;

using Lordetro;

namespace FendaVia.Em2s.Metadata;

/// <summary>
/// Metadata of a type: CLR type, data contract names, members and the types that derive from it.
/// </summary>
public abstract class TypeMetadataBase : MetadataBase
{
    private static readonly Regex AssemblyDetails = new(@", (Version|Culture|PublicKeyToken)=[^,\]]*", RegexOptions.Compiled);

    private readonly List<TypeMetadataBase> derivedTypes = new();
    private readonly Func<Type, TypeMetadataBase> typeResolver;
    private readonly Lazy<IReadOnlyList<PropertyMetadata>> properties;
    private readonly Lazy<IReadOnlyList<MemberMetadata>> members;

    /// <summary>
    /// Initializes a new instance of the <see cref="TypeMetadataBase"/> class.
    /// </summary>
    /// <param name="clrType">The CLR type.</param>
    /// <param name="typeResolver">Gives the metadata of a member's type (model entry or a standalone one).</param>
    protected TypeMetadataBase(Type clrType, Func<Type, TypeMetadataBase> typeResolver)
        : base(ArgumentValidation.PassThroughNonNull(clrType).Name, MetadataHelper.GetDisplayName(clrType))
    {
        this.ClrType = clrType;
        this.typeResolver = typeResolver ?? throw new ArgumentNullException(nameof(typeResolver));
        this.DataContractName = MetadataHelper.GetDataContractName(clrType);
        this.DataContractFullName = MetadataHelper.GetDataContractFullName(clrType);
        this.FullName = clrType.AssemblyQualifiedName is null ? clrType.FullName ?? clrType.Name : AssemblyDetails.Replace(clrType.AssemblyQualifiedName, string.Empty);
        this.properties = new Lazy<IReadOnlyList<PropertyMetadata>>(this.BuildProperties);
        this.members = new Lazy<IReadOnlyList<MemberMetadata>>(this.BuildMembers);
    }

    /// <summary>
    /// Gets the CLR type.
    /// </summary>
    public Type ClrType { get; }

    /// <summary>
    /// Gets the type name used by serialization: "Namespace.Type, Assembly".
    /// </summary>
    public string FullName { get; }

    /// <summary>
    /// Gets the data contract name, or null when the type is no data contract.
    /// </summary>
    public string? DataContractName { get; }

    /// <summary>
    /// Gets the data contract full name, "namespace/name", or null when the type is no data contract.
    /// </summary>
    public string? DataContractFullName { get; }

    /// <summary>
    /// Gets a value indicating whether the CLR type is abstract (interfaces included).
    /// </summary>
    public bool IsAbstract => this.ClrType.IsAbstract;

    /// <summary>
    /// Gets the members declared on this type itself (data members and, for enums, the values).
    /// </summary>
    public IEnumerable<MemberMetadata> Members => this.members.Value;

    /// <summary>
    /// Gets every property of the type, inherited ones included; data members carry a data member name.
    /// </summary>
    public IEnumerable<PropertyMetadata> Properties => this.properties.Value;

    /// <summary>
    /// Gets the model types that derive directly from this one (or implement it, for an interface).
    /// </summary>
    public IReadOnlyCollection<TypeMetadataBase> DerivedTypes => this.derivedTypes;

    /// <summary>
    /// Gets every model type that derives from this one, at any depth, each once.
    /// </summary>
    public IEnumerable<TypeMetadataBase> GetAllDerivedTypes()
    {
        var seen = new HashSet<TypeMetadataBase>();
        var pending = new Queue<TypeMetadataBase>(this.derivedTypes);
        while (pending.Count > 0)
        {
            var current = pending.Dequeue();
            if (!seen.Add(current))
            {
                continue;
            }

            yield return current;
            foreach (var derived in current.derivedTypes)
            {
                pending.Enqueue(derived);
            }
        }
    }

    /// <inheritdoc />
    public override string ToString() => this.DataContractFullName ?? this.FullName;

    /// <summary>
    /// Records a model type that derives directly from this one.
    /// </summary>
    internal void AddDerivedType(TypeMetadataBase derived)
    {
        if (!this.derivedTypes.Contains(derived))
        {
            this.derivedTypes.Add(derived);
        }
    }

    /// <summary>
    /// Gets the metadata of a member's type.
    /// </summary>
    internal TypeMetadataBase ResolveType(Type type) => this.typeResolver(type);

    /// <summary>
    /// Builds the members declared on this type.
    /// </summary>
    protected virtual IReadOnlyList<MemberMetadata> BuildMembers()
    {
        return this.properties.Value
            .Where(p => p.PropertyInfo.DeclaringType == this.ClrType && p.DataMemberName is not null)
            .Cast<MemberMetadata>()
            .ToArray();
    }

    private IReadOnlyList<PropertyMetadata> BuildProperties()
    {
        if (this.ClrType.IsEnum)
        {
            return Array.Empty<PropertyMetadata>();
        }

        IEnumerable<PropertyInfo> infos = ReflectionHelper.GetProperties(this.ClrType);
        if (this.ClrType.IsInterface)
        {
            infos = infos.Concat(this.ClrType.GetInterfaces().SelectMany(i => i.GetProperties()));
        }

        return infos
            .Where(p => p.GetIndexParameters().Length == 0)
            .Where(p => (p.GetMethod?.IsPublic ?? false) || (p.SetMethod?.IsPublic ?? false) || MetadataHelper.GetDataMemberName(p) is not null)
            .Select(p => new PropertyMetadata(p, this))
            .ToArray();
    }
}
