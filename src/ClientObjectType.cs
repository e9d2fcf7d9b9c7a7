using FendaVia.Em2s.Entities;
using System.Reflection;
using System.Text.Json.Serialization;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Base class of client metadata for a Type.
/// </summary>
[JsonDerivedType(typeof(ClientEnumMetadata), "enum")]
[JsonDerivedType(typeof(ClientTypeMetadataBase), "base")]
[JsonDerivedType(typeof(ClientInterfaceMetadata), "interface")]
[JsonDerivedType(typeof(ClientTypeMetadata), "object")]
public abstract class ClientObjectType
{
    /// <summary>
    /// Captures the shape flags once from the CLR type; IsTechnical also counts the attribute when
    /// it is inherited from a base type.
    /// </summary>
    internal ClientObjectType(Type type)
    {
        ArgumentValidation.IsNotNull(type, nameof(type));
        this.IsAbstract = type.IsAbstract;
        this.IsEnum = type.IsEnum;
        this.IsClass = type.IsClass;
        this.IsInterface = type.IsInterface;
        this.IsTechnical = type.GetCustomAttribute<TechnicalEntityAttribute>(true) != null;
    }

    /// <summary>
    /// Returns true when the type is abstract.
    /// </summary>
    public bool IsAbstract { get; }

    /// <summary>
    /// Returns true when the type is a class.
    /// </summary>
    public bool IsClass { get; }

    /// <summary>
    /// Returns true when the type is an enumeration.
    /// </summary>
    public bool IsEnum { get; }

    /// <summary>
    /// Returns true when the type is an interface.
    /// </summary>
    public bool IsInterface { get; }

    /// <summary>
    /// Returns true when the type is a technical type.
    /// </summary>
    public bool IsTechnical { get; }
}
