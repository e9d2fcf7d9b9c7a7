using System.Text.Json;

namespace Lordetro.Em2s.Configuration.Services.BulkEdition.Models;

/// <summary>
/// Represents a time series row.
/// </summary>
public record BulkEditionTimeSeriesRow
{
    /// <summary>
    /// Gets the key of the row.
    /// </summary>
    public BulkEditionTimeSeriesRowKey Key { get; init; }

    /// <summary>
    /// required only forces the initializer to assign Id; null is still a valid value.
    /// </summary>
    public required Guid? Id { get; init; }

    public required BulkEditionTimeSeriesReferenceMetadata ReferenceMetadata { get; init; }

    public required string Name { get; init; }

    public required string Description { get; init; }

    public required string Mnemonic { get; init; }

    public required BulkEditionEntityReferenceValue Parent { get; init; }

    public required BulkEditionEntityReferenceValue Quantity { get; init; }

    public required string SourceType { get; init; }

    public required IReadOnlyDictionary<string, JsonElement> Source { get; init; }

    /// <summary>
    /// Gets the properties of the row.
    /// </summary>
    public required IReadOnlyDictionary<string, JsonElement> Properties { get; init; }

    /// <summary>
    /// Not required, so this stays null unless an initializer sets it.
    /// </summary>
    public IReadOnlyCollection<BulkEditionReferenceEntityPropertyValue> ReferenceEntityAdditionalProperties { get; init; }
}
