using System.ComponentModel.DataAnnotations;

namespace Lordetro.Em2s.Configuration.Services.BulkEdition.Models;

/// <summary>
/// Represents a request to save a time series.
/// </summary>
public record BulkEditionTimeSeriesSaveRequest
{
    /// <summary>
    /// Gets the name of the time series type.
    /// </summary>
    [Required]
    public required string TimeSeriesTypeName { get; init; }

    /// <summary>
    /// Gets the deleted row keys.
    /// </summary>
    public IReadOnlyCollection<BulkEditionTimeSeriesRowKey> Deleted { get; init; }

    /// <summary>
    /// Gets the detached row keys.
    /// </summary>
    public IReadOnlyCollection<BulkEditionTimeSeriesRowKey> Detached { get; init; }

    /// <summary>
    /// Gets the updated rows.
    /// </summary>
    public IReadOnlyCollection<BulkEditionTimeSeriesRow> Updated { get; init; }
}
