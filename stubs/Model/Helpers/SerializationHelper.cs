// Stand-in for the platform: data contract (XML) serialization round trips.
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace FendaVia.Em2s;

/// <summary>
/// Serializes through the DataContractSerializer, with the given known types; references shared
/// inside the graph are kept.
/// </summary>
public static class SerializationHelper
{
    /// <summary>
    /// Serializes a value to XML text.
    /// </summary>
    public static string SerializeWithDataContract<T>(T value, IEnumerable<Type>? knownTypes = null)
    {
        var serializer = CreateSerializer(typeof(T), knownTypes);
        var builder = new StringBuilder();
        using (var writer = XmlWriter.Create(builder))
        {
            serializer.WriteObject(writer, value);
        }

        return builder.ToString();
    }

    /// <summary>
    /// Reads a value back from XML text.
    /// </summary>
    public static T DeserializeWithDataContract<T>(string xml, IEnumerable<Type>? knownTypes = null)
    {
        ArgumentNullException.ThrowIfNull(xml);
        var serializer = CreateSerializer(typeof(T), knownTypes);
        using var reader = XmlReader.Create(new StringReader(xml));
        return (T)serializer.ReadObject(reader)!;
    }

    private static DataContractSerializer CreateSerializer(Type type, IEnumerable<Type>? knownTypes)
    {
        return new DataContractSerializer(type, new DataContractSerializerSettings
        {
            KnownTypes = (knownTypes ?? Array.Empty<Type>()).Distinct().ToArray(),
            PreserveObjectReferences = true,
            MaxItemsInObjectGraph = int.MaxValue,
        });
    }
}
