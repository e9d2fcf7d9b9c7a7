// Stand-in for the platform: the model metadata (every registered type, by CLR type and contract name).
namespace FendaVia.Em2s.Metadata;

/// <summary>
/// The metadata of the model: one entry per model type.
/// </summary>
public interface IModelMetadata
{
    /// <summary>
    /// Gets every type of the model.
    /// </summary>
    IEnumerable<TypeMetadataBase> Types { get; }

    /// <summary>
    /// Gets the metadata of a model type, or null when the type is not in the model.
    /// </summary>
    TypeMetadataBase? GetTypeMetadata(Type type);

    /// <summary>
    /// Gets the metadata of a model type by its data contract full name ("namespace/name"), or null.
    /// </summary>
    TypeMetadataBase? GetTypeMetadata(string dataContractFullName);

    /// <summary>
    /// Gets the display name of a type: its metadata's display name, else its CLR name.
    /// </summary>
    LocalizableString? GetDisplayName(Type type);
}
