// Stand-in for the platform: writes the entities inside a web answer the way the platform writes entities.
using System.Text.Json;
using System.Text.Json.Serialization;
using FendaVia.Em2s;
using JsonConvert = Newtonsoft.Json.JsonConvert;

namespace Lordetro.Em2s.Configuration.Common;

/// <summary>
/// System.Text.Json converter that writes and reads an entity through the <see cref="Em2sEntitiesJsonSerializer"/>
/// (type names, geometries as well-known text).
/// </summary>
public sealed class EntityJsonConverter : JsonConverter<IEntityBase>
{
    private readonly Em2sEntitiesJsonSerializer serializer;

    /// <summary>
    /// Initializes a new instance of the <see cref="EntityJsonConverter"/> class.
    /// </summary>
    public EntityJsonConverter(Em2sEntitiesJsonSerializer serializer)
    {
        this.serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
    }

    /// <inheritdoc />
    public override bool CanConvert(Type typeToConvert) => typeof(IEntityBase).IsAssignableFrom(typeToConvert);

    /// <inheritdoc />
    public override IEntityBase? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        using var document = JsonDocument.ParseValue(ref reader);
        return (IEntityBase?)JsonConvert.DeserializeObject(document.RootElement.GetRawText(), typeToConvert, this.serializer.GetJsonSerializerSettings());
    }

    /// <inheritdoc />
    public override void Write(Utf8JsonWriter writer, IEntityBase value, JsonSerializerOptions options)
        => writer.WriteRawValue(this.serializer.WriteJson(value));
}
