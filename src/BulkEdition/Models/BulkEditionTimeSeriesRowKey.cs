namespace Lordetro.Em2s.Configuration.Services.BulkEdition.Models;

/// <summary>
/// Represents a time series row key.
/// </summary>
public record BulkEditionTimeSeriesRowKey
{
    /// <summary>
    /// Gets or sets the id of the time series row.
    /// </summary>
    public required Guid Id { get; init; }

    /// <summary>
    /// Gets or sets the reference metadata of the time series row.
    /// </summary>
    public required BulkEditionTimeSeriesReferenceMetadata ReferenceMetadata { get; init; }
}
