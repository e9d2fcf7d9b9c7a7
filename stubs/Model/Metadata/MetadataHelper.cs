// Stand-in for the platform: data contract names read from [DataContract] / [DataMember].
using System.Reflection;
using System.Runtime.Serialization;

namespace FendaVia.Em2s.Metadata;

/// <summary>
/// Reads data contract names the way the model metadata publishes them: "namespace/name".
/// </summary>
public static class MetadataHelper
{
    /// <summary>
    /// Namespace given to a contract that does not name one (the DataContractSerializer default).
    /// </summary>
    private const string DefaultNamespacePrefix = "http://schemas.datacontract.org/2004/07/";

    /// <summary>
    /// Gets the data contract name of a type: [DataContract] Name, else the CLR name; for other
    /// types than contracts, enums and interfaces, null.
    /// </summary>
    public static string? GetDataContractName(Type type)
    {
        ArgumentNullException.ThrowIfNull(type);
        var attribute = type.GetCustomAttribute<DataContractAttribute>(false);
        if (attribute is null && !type.IsEnum && !type.IsInterface)
        {
            return null;
        }

        if (string.IsNullOrWhiteSpace(attribute?.Name))
        {
            return GetClrContractName(type);
        }

        if (type.IsGenericType && !type.ContainsGenericParameters && attribute!.Name!.Contains('{'))
        {
            var arguments = type.GetGenericArguments().Select(a => (object)(GetDataContractName(a) ?? a.Name)).ToArray();
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, attribute.Name, arguments);
        }

        return attribute!.Name;
    }

    /// <summary>
    /// Gets the data contract namespace of a type: [DataContract] Namespace, else the default one
    /// built from the CLR namespace; null for types that are no contract.
    /// </summary>
    public static string? GetDataContractNamespace(Type type)
    {
        ArgumentNullException.ThrowIfNull(type);
        var attribute = type.GetCustomAttribute<DataContractAttribute>(false);
        if (attribute is null && !type.IsEnum && !type.IsInterface)
        {
            return null;
        }

        return attribute?.Namespace ?? DefaultNamespacePrefix + type.Namespace;
    }

    /// <summary>
    /// Gets the data contract full name of a type, "namespace/name", or null when the type is no
    /// data contract.
    /// </summary>
    public static string? GetDataContractFullName(Type type)
    {
        var name = GetDataContractName(type);
        if (name is null)
        {
            return null;
        }

        return CombineFullName(GetDataContractNamespace(type), name);
    }

    /// <summary>
    /// Joins a contract namespace and name with one '/'.
    /// </summary>
    private static string CombineFullName(string? contractNamespace, string name)
    {
        if (string.IsNullOrEmpty(contractNamespace))
        {
            return name;
        }

        return contractNamespace.EndsWith('/') ? contractNamespace + name : contractNamespace + "/" + name;
    }

    /// <summary>
    /// Gets the data member name of a property or field: [DataMember] Name, else the member name;
    /// null when the member is no data member.
    /// </summary>
    public static string? GetDataMemberName(MemberInfo member)
    {
        ArgumentNullException.ThrowIfNull(member);
        if (member is FieldInfo { DeclaringType.IsEnum: true } field)
        {
            return field.GetCustomAttribute<EnumMemberAttribute>()?.Value ?? field.Name;
        }

        var attribute = member.GetCustomAttribute<DataMemberAttribute>(true);
        if (attribute is null)
        {
            return null;
        }

        return string.IsNullOrWhiteSpace(attribute.Name) ? member.Name : attribute.Name;
    }

    /// <summary>
    /// Gets the display name of a type or member: LocalizableDisplayName, else DisplayName, else
    /// the CLR name.
    /// </summary>
    public static LocalizableString GetDisplayName(MemberInfo member)
    {
        ArgumentNullException.ThrowIfNull(member);
        var localizable = member.GetCustomAttribute<LocalizableDisplayNameAttribute>(false);
        if (localizable is not null)
        {
            return localizable.LocalizableDisplayName;
        }

        var displayName = member.GetCustomAttribute<System.ComponentModel.DisplayNameAttribute>(true);
        if (displayName is not null && !string.IsNullOrWhiteSpace(displayName.DisplayName))
        {
            return LocalizableString.FromString(displayName.DisplayName);
        }

        return LocalizableString.FromString(member is Type type ? GetClrContractName(type) : member.Name);
    }

    private static string GetClrContractName(Type type)
    {
        if (!type.IsGenericType)
        {
            return type.Name;
        }

        var name = type.Name[..type.Name.IndexOf('`')];
        return name + "Of" + string.Concat(type.GetGenericArguments().Select(GetClrContractName));
    }
}
