// Stand-in for the platform: System.Text.Json converter writing and reading subclasses through a discriminator property.
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordetro.Em2s.Application.Json;

/// <summary>
/// Writes a value declared as <typeparamref name="T"/> with all the members of its concrete class
/// plus a discriminator property holding the class name, and reads it back into that class.
/// </summary>
/// <typeparam name="T">The base type.</typeparam>
public sealed class PolymorphicJsonConverter<T> : JsonConverter<T>
    where T : class
{
    private static readonly ConcurrentDictionary<string, Type?> TypesByName = new(StringComparer.OrdinalIgnoreCase);

    private readonly string discriminatorPropertyName;

    /// <summary>
    /// Initializes a new instance of the <see cref="PolymorphicJsonConverter{T}"/> class.
    /// </summary>
    public PolymorphicJsonConverter(string discriminatorPropertyName)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(discriminatorPropertyName);
        this.discriminatorPropertyName = discriminatorPropertyName;
    }

    /// <inheritdoc />
    public override T? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        using var document = JsonDocument.ParseValue(ref reader);
        var root = document.RootElement;
        if (root.ValueKind == JsonValueKind.Null)
        {
            return null;
        }

        if (root.ValueKind != JsonValueKind.Object)
        {
            throw new JsonException($"A {typeof(T).Name} must be a JSON object.");
        }

        string? typeName = null;
        foreach (var property in root.EnumerateObject())
        {
            if (string.Equals(property.Name, this.discriminatorPropertyName, StringComparison.OrdinalIgnoreCase) && property.Value.ValueKind == JsonValueKind.String)
            {
                typeName = property.Value.GetString();
                break;
            }
        }

        if (string.IsNullOrEmpty(typeName))
        {
            throw new JsonException($"A {typeof(T).Name} needs its '{this.discriminatorPropertyName}' property.");
        }

        var concreteType = TypesByName.GetOrAdd(typeName, FindConcreteType)
            ?? throw new JsonException($"'{typeName}' is not a known {typeof(T).Name}.");

        return (T?)root.Deserialize(concreteType, options);
    }

    /// <inheritdoc />
    public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
    {
        var concreteType = value.GetType();
        if (concreteType == typeof(T))
        {
            throw new JsonException($"{typeof(T).Name} itself cannot be written polymorphically; use a derived class.");
        }

        var discriminator = options.PropertyNamingPolicy?.ConvertName(this.discriminatorPropertyName) ?? this.discriminatorPropertyName;
        var element = JsonSerializer.SerializeToElement(value, concreteType, options);

        writer.WriteStartObject();
        writer.WriteString(discriminator, concreteType.Name);
        foreach (var property in element.EnumerateObject())
        {
            if (!string.Equals(property.Name, discriminator, StringComparison.OrdinalIgnoreCase))
            {
                property.WriteTo(writer);
            }
        }

        writer.WriteEndObject();
    }

    private static Type? FindConcreteType(string name)
    {
        return AppDomain.CurrentDomain.GetAssemblies()
            .Where(assembly => !assembly.IsDynamic)
            .SelectMany(assembly =>
            {
                try
                {
                    return assembly.GetTypes();
                }
                catch (System.Reflection.ReflectionTypeLoadException ex)
                {
                    return ex.Types.Where(t => t is not null).Cast<Type>().ToArray();
                }
            })
            .FirstOrDefault(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(T)
                && (string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(t.FullName, name, StringComparison.Ordinal)));
    }
}
