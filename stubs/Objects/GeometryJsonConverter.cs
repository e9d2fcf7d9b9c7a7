// Stand-in for the platform: writes NetTopologySuite geometries as WKT strings in entity JSON.
using FendaVia.Em2s.Geography;
using NetTopologySuite.Geometries;
using Newtonsoft.Json;

namespace Lordetro.Em2s.Configuration.Common;

/// <summary>
/// Newtonsoft.Json converter writing a geometry as its well-known text and reading it back.
/// </summary>
public sealed class GeometryJsonConverter : JsonConverter
{
    private readonly ITextGeometryServices textGeometryServices;

    /// <summary>
    /// Initializes a new instance of the <see cref="GeometryJsonConverter"/> class.
    /// </summary>
    public GeometryJsonConverter(ITextGeometryServices textGeometryServices)
    {
        this.textGeometryServices = textGeometryServices ?? throw new ArgumentNullException(nameof(textGeometryServices));
    }

    /// <inheritdoc />
    public override bool CanConvert(Type objectType) => typeof(Geometry).IsAssignableFrom(objectType);

    /// <inheritdoc />
    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
        {
            return null;
        }

        if (reader.TokenType != JsonToken.String)
        {
            throw new JsonSerializationException($"A geometry is written as well-known text (a string), not as {reader.TokenType}.");
        }

        var text = (string)reader.Value!;
        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }

        Geometry geometry;
        try
        {
            geometry = this.textGeometryServices.FromText(text);
        }
        catch (FormatException ex)
        {
            throw new JsonSerializationException(ex.Message, ex);
        }

        if (!objectType.IsInstanceOfType(geometry))
        {
            throw new JsonSerializationException($"'{text}' is a {geometry.GeometryType}, not a {objectType.Name}.");
        }

        return geometry;
    }

    /// <inheritdoc />
    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        if (value is null)
        {
            writer.WriteNull();
            return;
        }

        writer.WriteValue(this.textGeometryServices.ToText((Geometry)value));
    }
}
