// Stand-in for the platform: the model metadata built by reflection over the registered model types.
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.Serialization;

namespace FendaVia.Em2s.Metadata;

/// <summary>
/// Model metadata built from every <see cref="ModelTypeRegistration"/>: the registered types, their
/// data contract base classes and the data contract / enum types their data members use.
/// </summary>
public sealed class ModelMetadata : IModelMetadata
{
    private readonly Dictionary<Type, TypeMetadataBase> byType = new();
    private readonly Dictionary<string, TypeMetadataBase> byContractName = new(StringComparer.Ordinal);
    private readonly ConcurrentDictionary<Type, TypeMetadataBase> standalone = new();
    private readonly List<TypeMetadataBase> types = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="ModelMetadata"/> class.
    /// </summary>
    /// <param name="registrations">The registered model types.</param>
    public ModelMetadata(IEnumerable<ModelTypeRegistration> registrations)
    {
        ArgumentNullException.ThrowIfNull(registrations);
        var modelTypes = CollectTypes(registrations.Select(r => r.Type));

        foreach (var type in modelTypes)
        {
            var metadata = this.Create(type);
            this.byType.Add(type, metadata);
            this.types.Add(metadata);
            if (metadata.DataContractFullName is { } fullName && !this.byContractName.TryAdd(fullName, metadata))
            {
                throw new InvalidOperationException(
                    $"The model types {this.byContractName[fullName].ClrType.FullName} and {type.FullName} share the data contract '{fullName}'.");
            }
        }

        this.LinkHierarchy();
    }

    /// <inheritdoc />
    public IEnumerable<TypeMetadataBase> Types => this.types;

    /// <inheritdoc />
    public TypeMetadataBase? GetTypeMetadata(Type type)
    {
        if (type is null)
        {
            return null;
        }

        return this.byType.TryGetValue(type, out var metadata) ? metadata : null;
    }

    /// <inheritdoc />
    public TypeMetadataBase? GetTypeMetadata(string dataContractFullName)
    {
        if (string.IsNullOrWhiteSpace(dataContractFullName))
        {
            return null;
        }

        if (this.byContractName.TryGetValue(dataContractFullName, out var metadata))
        {
            return metadata;
        }

        return this.types.FirstOrDefault(t => string.Equals(t.DataContractFullName, dataContractFullName, StringComparison.OrdinalIgnoreCase));
    }

    /// <inheritdoc />
    public LocalizableString? GetDisplayName(Type type)
    {
        if (type is null)
        {
            return null;
        }

        return this.GetTypeMetadata(type)?.DisplayName ?? MetadataHelper.GetDisplayName(type);
    }

    private static List<Type> CollectTypes(IEnumerable<Type> registered)
    {
        var result = new List<Type>();
        var seen = new HashSet<Type>();
        var pending = new Queue<Type>();

        void Enqueue(Type? type, bool explicitlyRegistered)
        {
            if (type is null || type == typeof(object) || type.IsGenericTypeDefinition || type.ContainsGenericParameters)
            {
                return;
            }

            var qualifies = explicitlyRegistered
                || type.IsEnum
                || (type.IsClass && !typeof(IEntityReference).IsAssignableFrom(type) && type.GetCustomAttribute<DataContractAttribute>(false) is not null);
            if (qualifies && seen.Add(type))
            {
                pending.Enqueue(type);
            }
        }

        foreach (var type in registered)
        {
            Enqueue(type, true);
        }

        while (pending.Count > 0)
        {
            var type = pending.Dequeue();
            result.Add(type);
            if (type.IsEnum)
            {
                continue;
            }

            for (var baseType = type.BaseType; baseType is not null && baseType != typeof(object); baseType = baseType.BaseType)
            {
                Enqueue(baseType, false);
            }

            foreach (var property in ReflectionHelper.GetProperties(type).Where(p => MetadataHelper.GetDataMemberName(p) is not null))
            {
                foreach (var used in ExpandType(property.PropertyType))
                {
                    Enqueue(used, false);
                }
            }
        }

        return result;
    }

    private static IEnumerable<Type> ExpandType(Type type)
    {
        yield return type;
        if (type.IsArray)
        {
            foreach (var inner in ExpandType(type.GetElementType()!))
            {
                yield return inner;
            }
        }
        else if (type.IsGenericType)
        {
            foreach (var argument in type.GetGenericArguments())
            {
                foreach (var inner in ExpandType(argument))
                {
                    yield return inner;
                }
            }
        }
    }

    private TypeMetadataBase Create(Type type)
    {
        if (type.IsEnum)
        {
            return new EnumMetadata(type, this.Resolve);
        }

        if (type.IsInterface)
        {
            return new InterfaceMetadata(type, this.Resolve);
        }

        return new TypeMetadata(type, this.Resolve);
    }

    private TypeMetadataBase Resolve(Type type)
    {
        return this.GetTypeMetadata(type) ?? this.standalone.GetOrAdd(type, this.Create);
    }

    private TypeMetadata? FindModelBase(Type type)
    {
        for (var baseType = type.BaseType; baseType is not null; baseType = baseType.BaseType)
        {
            if (this.GetTypeMetadata(baseType) is TypeMetadata metadata)
            {
                return metadata;
            }
        }

        return null;
    }

    private void LinkHierarchy()
    {
        foreach (var metadata in this.types.OfType<TypeMetadata>())
        {
            metadata.BaseType = this.FindModelBase(metadata.ClrType);
            metadata.BaseType?.AddDerivedType(metadata);
        }

        foreach (var contract in this.types.OfType<InterfaceMetadata>())
        {
            foreach (var implementer in this.types.Where(t => t != contract && !t.ClrType.IsEnum && contract.ClrType.IsAssignableFrom(t.ClrType)))
            {
                // Only direct implementers are linked; deeper ones are reached through them.
                var isDirect = implementer switch
                {
                    TypeMetadata typeMetadata => typeMetadata.BaseType is null || !contract.ClrType.IsAssignableFrom(typeMetadata.BaseType.ClrType),
                    _ => !this.types.OfType<InterfaceMetadata>().Any(other => other != contract && other != implementer
                        && contract.ClrType.IsAssignableFrom(other.ClrType) && other.ClrType.IsAssignableFrom(implementer.ClrType)),
                };
                if (isDirect)
                {
                    contract.AddDerivedType(implementer);
                }
            }
        }
    }
}
