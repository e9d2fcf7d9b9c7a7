using System.ComponentModel.DataAnnotations;

namespace Lordetro.Em2s.Configuration.Services.BulkEdition.Models;

/// <summary>
/// Represents a request to find time series.
/// </summary>
public record BulkEditionTimeSeriesFindRequest
{
    /// <summary>
    /// Gets the name of the parent type.
    /// </summary>
    [Required]
    public required string ParentTypeName { get; init; }

    /// <summary>
    /// Gets the name of the time series type.
    /// </summary>
    [Required]
    public required string TimeSeriesTypeName { get; init; }

    /// <summary>
    /// Gets the parent hierarchy node.
    /// </summary>
    public Guid? HierarchyNodeId { get; init; }
}
