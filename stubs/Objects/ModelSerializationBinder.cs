// Stand-in for the platform: maps JSON type names to model types by data contract full name.
using System.Reflection;
using FendaVia.Em2s.Metadata;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Lordetro.Em2s.Configuration.Common;

/// <summary>
/// Writes model types under their data contract full name and reads them back from it. Other types
/// are written under their CLR name and read back only from the platform's, the module's and the
/// model's own assemblies (and generic collections of such types), never from arbitrary ones.
/// </summary>
public sealed class ModelSerializationBinder : ISerializationBinder
{
    private static readonly string[] TrustedAssemblyPrefixes = { "Lordetro", "FendaVia", "NetTopologySuite" };

    private readonly IModelMetadata modelMetadata;

    /// <summary>
    /// Initializes a new instance of the <see cref="ModelSerializationBinder"/> class.
    /// </summary>
    public ModelSerializationBinder(IModelMetadata modelMetadata)
    {
        this.modelMetadata = modelMetadata ?? throw new ArgumentNullException(nameof(modelMetadata));
    }

    /// <inheritdoc />
    public void BindToName(Type serializedType, out string? assemblyName, out string? typeName)
    {
        var metadata = this.modelMetadata.GetTypeMetadata(serializedType);
        if (metadata is not null && !string.IsNullOrEmpty(metadata.DataContractFullName))
        {
            assemblyName = null;
            typeName = metadata.DataContractFullName;
            return;
        }

        assemblyName = serializedType.Assembly.GetName().Name;
        typeName = serializedType.FullName;
    }

    /// <inheritdoc />
    public Type BindToType(string? assemblyName, string typeName)
    {
        if (string.IsNullOrEmpty(assemblyName))
        {
            var metadata = this.modelMetadata.GetTypeMetadata(typeName);
            if (metadata?.ClrType is not null)
            {
                return metadata.ClrType;
            }
        }

        Type? type = null;
        try
        {
            type = string.IsNullOrEmpty(assemblyName)
                ? Type.GetType(typeName, throwOnError: false)
                : Assembly.Load(new AssemblyName(assemblyName)).GetType(typeName, throwOnError: false);
        }
        catch (Exception ex) when (ex is FileNotFoundException or FileLoadException or BadImageFormatException or ArgumentException)
        {
            throw new JsonSerializationException($"Unknown type '{typeName}'.", ex);
        }

        if (type is null || !this.IsTrusted(type))
        {
            throw new JsonSerializationException($"Unknown type '{typeName}'.");
        }

        return type;
    }

    private bool IsTrusted(Type type)
    {
        if (type.IsArray)
        {
            return this.IsTrusted(type.GetElementType()!);
        }

        if (type.IsGenericType && !type.IsGenericTypeDefinition && type.Namespace == "System.Collections.Generic")
        {
            return type.GetGenericArguments().All(this.IsTrusted);
        }

        if (type.IsPrimitive || type == typeof(string) || type == typeof(Guid) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(TimeSpan))
        {
            return true;
        }

        if (this.modelMetadata.GetTypeMetadata(type) is not null)
        {
            return true;
        }

        var name = type.Assembly.GetName().Name ?? string.Empty;
        return type.Assembly == typeof(ModelSerializationBinder).Assembly
            || TrustedAssemblyPrefixes.Any(prefix => name.StartsWith(prefix, StringComparison.Ordinal))
            || this.modelMetadata.Types.Any(t => t.ClrType?.Assembly == type.Assembly);
    }
}
