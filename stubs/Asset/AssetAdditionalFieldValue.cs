// Stand-in for the platform: the value of one additional field of a synchronization preview.
namespace FendaVia.Em2s.Configuration.Services.AssetProvider;

/// <summary>
/// The value of an additional field for one entity or log.
/// </summary>
/// <param name="FieldId">The id of the field (see <see cref="AssetAdditionalFieldDescriptor"/>).</param>
/// <param name="Value">The value as text.</param>
public sealed record AssetAdditionalFieldValue(string FieldId, string Value);
