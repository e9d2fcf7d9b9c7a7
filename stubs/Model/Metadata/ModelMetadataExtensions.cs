// Stand-in for the platform: queries over the model metadata.
namespace FendaVia.Em2s.Metadata;

/// <summary>
/// Queries over the model metadata.
/// </summary>
public static class ModelMetadataExtensions
{
    /// <summary>
    /// Gets each given type and every model type deriving from it (or implementing it), each once.
    /// </summary>
    public static IEnumerable<Type> GetTypesAndTheirChildren(this IModelMetadata modelMetadata, IEnumerable<Type> types)
    {
        ArgumentNullException.ThrowIfNull(modelMetadata);
        ArgumentNullException.ThrowIfNull(types);
        var result = new List<Type>();
        foreach (var type in types.Where(t => t is not null))
        {
            result.Add(type);
            result.AddRange(modelMetadata.Types.Select(t => t.ClrType).Where(t => t != type && type.IsAssignableFrom(t)));
        }

        return result.Distinct().ToArray();
    }
}
