namespace Lordetro.Em2s.Configuration.Services.BulkEdition.Models;

/// <summary>
/// Represents a response containing the time series metadata.
/// </summary>
public record BulkEditionTimeSeriesMetadataResponse
{
    /// <summary>
    /// Gets the names of the parent types.
    /// </summary>
    public required IReadOnlyCollection<string> ParentTypes { get; init; }

    /// <summary>
    /// Gets the metadata for the time series types.
    /// </summary>
    public required IReadOnlyDictionary<string, IReadOnlyCollection<BulkEditionColumnMetadata>> MetadataByTypeName { get; init; }
}
