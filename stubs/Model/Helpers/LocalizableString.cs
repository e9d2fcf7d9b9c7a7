// Stand-in for the platform: a text resolved in the current UI culture when it is read.
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;

namespace FendaVia.Em2s;

/// <summary>
/// A text read when used: a plain string, a resource (static string property of a resource
/// class) or a format over other localizable strings. Serialized as its text.
/// </summary>
[System.Text.Json.Serialization.JsonConverter(typeof(LocalizableStringSystemTextJsonConverter))]
[Newtonsoft.Json.JsonConverter(typeof(LocalizableStringNewtonsoftConverter))]
public sealed class LocalizableString : IEquatable<LocalizableString>
{
    private readonly Func<string?> resolve;

    private LocalizableString(Func<string?> resolve)
    {
        this.resolve = resolve;
    }

    /// <summary>
    /// Gets the text in the current UI culture.
    /// </summary>
    public string Value => this.resolve() ?? string.Empty;

    /// <summary>
    /// Creates a localizable string over a plain text.
    /// </summary>
    public static LocalizableString FromString(string? value) => new(() => value);

    /// <summary>
    /// Creates a localizable string read from a resource property, e.g. <c>() => Resources.Key</c>.
    /// </summary>
    public static LocalizableString FromResource(Expression<Func<string>> resource)
    {
        ArgumentNullException.ThrowIfNull(resource);
        var compiled = resource.Compile();
        return new LocalizableString(compiled);
    }

    /// <summary>
    /// Creates a localizable string read from a static string property (public or not) of a resource class.
    /// </summary>
    public static LocalizableString FromResource(Type resourceType, string resourceKey)
    {
        ArgumentNullException.ThrowIfNull(resourceType);
        ArgumentNullException.ThrowIfNull(resourceKey);
        var property = resourceType.GetProperty(resourceKey, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        if (property is null || property.PropertyType != typeof(string))
        {
            throw new ArgumentException($"{resourceType.FullName} has no static string property '{resourceKey}'.", nameof(resourceKey));
        }

        return new LocalizableString(() => (string?)property.GetValue(null) ?? resourceKey);
    }

    /// <summary>
    /// Creates a localizable string formatting the arguments into the format, in the current UI culture.
    /// </summary>
    public static LocalizableString FromFormatCurrentUICulture(LocalizableString format, params object?[] args)
    {
        ArgumentNullException.ThrowIfNull(format);
        return new LocalizableString(() => string.Format(
            CultureInfo.CurrentUICulture,
            format.Value,
            (args ?? Array.Empty<object?>()).Select(a => a is LocalizableString text ? text.Value : a).ToArray()));
    }

    /// <summary>
    /// Gets the text of a localizable string; null stays null.
    /// </summary>
    public static implicit operator string?(LocalizableString? value) => value?.Value;

    /// <inheritdoc />
    public override string ToString() => this.Value;

    /// <inheritdoc />
    public bool Equals(LocalizableString? other) => other is not null && string.Equals(this.Value, other.Value, StringComparison.Ordinal);

    /// <inheritdoc />
    public override bool Equals(object? obj) => obj is LocalizableString other && this.Equals(other);

    /// <inheritdoc />
    public override int GetHashCode() => StringComparer.Ordinal.GetHashCode(this.Value);
}

/// <summary>
/// Writes a <see cref="LocalizableString"/> as its text with System.Text.Json, and reads it back.
/// </summary>
public sealed class LocalizableStringSystemTextJsonConverter : System.Text.Json.Serialization.JsonConverter<LocalizableString>
{
    /// <inheritdoc />
    public override LocalizableString? Read(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options)
        => reader.TokenType == System.Text.Json.JsonTokenType.Null ? null : LocalizableString.FromString(reader.GetString());

    /// <inheritdoc />
    public override void Write(System.Text.Json.Utf8JsonWriter writer, LocalizableString value, System.Text.Json.JsonSerializerOptions options)
        => writer.WriteStringValue(value.Value);
}

/// <summary>
/// Writes a <see cref="LocalizableString"/> as its text with Newtonsoft.Json, and reads it back.
/// </summary>
public sealed class LocalizableStringNewtonsoftConverter : Newtonsoft.Json.JsonConverter<LocalizableString>
{
    /// <inheritdoc />
    public override LocalizableString? ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, LocalizableString? existingValue, bool hasExistingValue, Newtonsoft.Json.JsonSerializer serializer)
        => reader.TokenType == Newtonsoft.Json.JsonToken.Null ? null : LocalizableString.FromString(reader.Value?.ToString());

    /// <inheritdoc />
    public override void WriteJson(Newtonsoft.Json.JsonWriter writer, LocalizableString? value, Newtonsoft.Json.JsonSerializer serializer)
    {
        if (value is null)
        {
            writer.WriteNull();
        }
        else
        {
            writer.WriteValue(value.Value);
        }
    }
}
