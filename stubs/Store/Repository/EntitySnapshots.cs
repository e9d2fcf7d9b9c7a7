// Stand-in for the platform: deep copies of entities, so the store never shares an instance with its callers.
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace FendaVia.Em2s.Configuration;

/// <summary>
/// Deep copies through a Newtonsoft.Json round trip with type names: the persisted members
/// (<c>[DataMember]</c> on data contracts) are copied, the concrete types are kept, geometries go as WKT, and embedded
/// instances of entity references are always copied (whatever the serialization settings say).
/// </summary>
internal static class EntitySnapshots
{
    private static readonly JsonSerializerSettings Settings = new()
    {
        TypeNameHandling = TypeNameHandling.Auto,
        PreserveReferencesHandling = PreserveReferencesHandling.Objects,
        ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
        NullValueHandling = NullValueHandling.Include,
        ContractResolver = new SnapshotContractResolver(),
        Converters = { new Lordetro.Em2s.Configuration.Common.GeometryJsonConverter(new FendaVia.Em2s.Geography.WktTextGeometryServices()) },
    };

    /// <summary>
    /// Returns a deep copy of <paramref name="value"/>.
    /// </summary>
    public static T Copy<T>(T value)
        where T : class
    {
        ArgumentNullException.ThrowIfNull(value);
        var json = JsonConvert.SerializeObject(value, typeof(object), Settings);
        return (T)JsonConvert.DeserializeObject(json, typeof(object), Settings)!;
    }

    /// <summary>
    /// Contract resolver that copies the instance of a reference exactly when it is embedded.
    /// </summary>
    private sealed class SnapshotContractResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            if (property.PropertyName == nameof(IEntityReference.Instance) && typeof(IEntityReference).IsAssignableFrom(member.DeclaringType))
            {
                property.ShouldSerialize = owner => owner is IEntityReference { IsEmbedded: true };
            }

            return property;
        }
    }
}
