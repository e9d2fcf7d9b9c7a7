// Stand-in for the platform: describes one additional field of a synchronization preview.
namespace FendaVia.Em2s.Configuration.Services.AssetProvider;

/// <summary>
/// An additional field: its id and display name.
/// </summary>
/// <param name="FieldId">The field id, matched by <see cref="AssetAdditionalFieldValue.FieldId"/>.</param>
/// <param name="DisplayName">The column title.</param>
public sealed record AssetAdditionalFieldDescriptor(string FieldId, string DisplayName);
