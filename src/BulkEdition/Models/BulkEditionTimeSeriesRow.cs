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
    public required BulkEditionTimeSeriesRowKey Key { get; init; }

    /// <summary>
    /// Gets the properties of the row.
    /// </summary>
    public required IDictionary<string, JsonElement?> Properties { get; init; }
}
