// Stand-in for the platform: the JSON serializer for entities (Newtonsoft.Json with model type names, geometries as WKT).
using FendaVia.Em2s;
using FendaVia.Em2s.Geography;
using FendaVia.Em2s.Metadata;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Lordetro.Em2s.Configuration.Common;

/// <summary>
/// Writes and reads entities and the DTOs around them. Polymorphic values carry a "$type" naming
/// their model type by data contract full name, so an <c>EntityBase[]</c> reads back to the concrete
/// entity types. Member names are camel-cased, enums written by name, geometries as well-known text.
/// </summary>
public class Em2sEntitiesJsonSerializer
{
    private readonly IModelMetadata modelMetadata;
    private readonly bool indented;

    // Built once: the resolver caches each type's contract, so every call reuses it.
    private readonly ModelSerializationBinder binder;
    private readonly ModelContractResolver contractResolver = new()
    {
        NamingStrategy = new CamelCaseNamingStrategy { OverrideSpecifiedNames = true, ProcessDictionaryKeys = false },
    };

    private readonly GeometryJsonConverter geometryConverter;

    /// <summary>
    /// Initializes a new instance of the <see cref="Em2sEntitiesJsonSerializer"/> class.
    /// </summary>
    /// <param name="modelMetadata">The model metadata giving the types' data contract names.</param>
    /// <param name="textGeometryServices">The geometry text services.</param>
    /// <param name="indented">Whether the written JSON is indented.</param>
    public Em2sEntitiesJsonSerializer(IModelMetadata modelMetadata, ITextGeometryServices textGeometryServices, bool indented = false)
    {
        this.modelMetadata = modelMetadata ?? throw new ArgumentNullException(nameof(modelMetadata));
        this.geometryConverter = new GeometryJsonConverter(textGeometryServices ?? throw new ArgumentNullException(nameof(textGeometryServices)));
        this.binder = new ModelSerializationBinder(modelMetadata);
        this.indented = indented;
    }

    /// <summary>
    /// Builds the settings this serializer uses (type names where the declared type differs).
    /// </summary>
    public JsonSerializerSettings GetJsonSerializerSettings() => this.CreateSettings(TypeNameHandling.Auto);

    /// <summary>
    /// Writes a value; a model object at the root carries its type name.
    /// </summary>
    public string WriteJson(object? value) => this.WriteJson(value, TypeNameHandling.Auto);

    /// <summary>
    /// Writes a value with the given type name handling.
    /// </summary>
    public string WriteJson(object? value, TypeNameHandling typeNameHandling)
    {
        var settings = this.CreateSettings(typeNameHandling);
        if (value is not null && this.IsModelObject(value.GetType()))
        {
            // Declaring the root as object makes Auto write the root's own type name.
            return JsonConvert.SerializeObject(value, typeof(object), settings);
        }

        return JsonConvert.SerializeObject(value, settings);
    }

    /// <summary>
    /// Reads a value of the given type; polymorphic members are resolved from their "$type".
    /// </summary>
    public T ReadJson<T>(string json)
    {
        ArgumentNullException.ThrowIfNull(json);
        return JsonConvert.DeserializeObject<T>(json, this.CreateSettings(TypeNameHandling.Auto))!;
    }

    private bool IsModelObject(Type type)
        => typeof(IEntityBase).IsAssignableFrom(type) || this.modelMetadata.GetTypeMetadata(type) is not null;

    private JsonSerializerSettings CreateSettings(TypeNameHandling typeNameHandling)
    {
        return new JsonSerializerSettings
        {
            TypeNameHandling = typeNameHandling,
            SerializationBinder = this.binder,
            MetadataPropertyHandling = MetadataPropertyHandling.ReadAhead,
            ContractResolver = this.contractResolver,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Formatting = this.indented ? Formatting.Indented : Formatting.None,
            Converters =
            {
                this.geometryConverter,
                new StringEnumConverter(),
            },
        };
    }

    /// <summary>
    /// Reads back DTOs that have no constructor Newtonsoft can call (only a non-public one, or
    /// several public ones with parameters): like the data contract serializer, it creates them
    /// uninitialized and sets their members.
    /// </summary>
    private sealed class ModelContractResolver : DefaultContractResolver
    {
        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            var contract = base.CreateObjectContract(objectType);
            var type = contract.CreatedType;
            if (contract.DefaultCreator is null && contract.OverrideCreator is null && contract.CreatorParameters.Count == 0
                && !type.IsAbstract && !type.IsInterface && !type.IsValueType)
            {
                contract.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                contract.DefaultCreatorNonPublic = false;
            }

            return contract;
        }
    }
}
