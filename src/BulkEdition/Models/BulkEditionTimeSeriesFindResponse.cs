namespace Lordetro.Em2s.Configuration.Services.BulkEdition.Models;

/// <summary>
/// Represents a response containing the time series.
/// </summary>
public record BulkEditionTimeSeriesFindResponse
{
    /// <summary>
    /// Gets the find result.
    /// </summary>
    public required IReadOnlyCollection<BulkEditionTimeSeriesRow> Rows { get; init; }
}
