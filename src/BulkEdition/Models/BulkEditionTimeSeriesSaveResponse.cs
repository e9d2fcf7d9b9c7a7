namespace Lordetro.Em2s.Configuration.Services.BulkEdition.Models;

/// <summary>
/// Represents a response containing the result of saving a time series.
/// </summary>
public record BulkEditionTimeSeriesSaveResponse
{
    // For the moment there is no persisted information.
}
