// Stand-in for the platform: puts a System.Text.Json converter that takes constructor arguments on a type.
using System.Text.Json.Serialization;

namespace Lordetro.Em2s.Application.Json;

/// <summary>
/// Like <see cref="JsonConverterAttribute"/>, but the converter is created with the given
/// constructor arguments.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
public sealed class JsonConverterWithParameterAttribute : JsonConverterAttribute
{
    private readonly Type converterType;
    private readonly object[] parameters;

    /// <summary>
    /// Initializes a new instance of the <see cref="JsonConverterWithParameterAttribute"/> class.
    /// </summary>
    public JsonConverterWithParameterAttribute(Type converterType, params object[] parameters)
    {
        if (!typeof(JsonConverter).IsAssignableFrom(converterType))
        {
            throw new ArgumentException($"{converterType} is not a {nameof(JsonConverter)}.", nameof(converterType));
        }

        this.parameters = parameters ?? Array.Empty<object>();
        this.converterType = converterType;
    }

    /// <inheritdoc />
    public override JsonConverter? CreateConverter(Type typeToConvert)
        => (JsonConverter)Activator.CreateInstance(this.converterType, this.parameters)!;
}
