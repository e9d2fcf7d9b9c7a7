namespace Lordetro.Em2s.Configuration.Services.BulkEdition.Models;

/// <summary>
/// Represents a time series name and its parent identifier.
/// </summary>
public record BulkEditionTimeSeriesReferenceMetadata
{
    /// <summary>
    /// Gets the time series parent identifier.
    /// </summary>
    public required Guid Id { get; init; }

    /// <summary>
    /// Gets the database name.
    /// </summary>
    public required string DatabaseName { get; init; }

    /// <summary>
    /// Gets the time series parent type name.
    /// </summary>
    public required string ParentTypeName { get; init; }

    /// <summary>
    /// Gets the time series type name.
    /// </summary>
    public required string TimeSeriesTypeName { get; init; }
}
