using System.ComponentModel.DataAnnotations;

namespace Lordetro.Em2s.Configuration.Services.BulkEdition.Models;

/// <summary>
/// Represents a time series name and its parent identifier.
/// </summary>
public record BulkEditionTimeSeriesReferenceMetadata
{
    /// <summary>
    /// Gets the time series parent identifier.
    /// </summary>
    public Guid Id { get; init; }

    /// <summary>
    /// Gets the database name.
    /// </summary>
    public string DatabaseName { get; init; }

    /// <summary>
    /// Gets the time series parent type name.
    /// </summary>
    public string ParentTypeName { get; init; }

    /// <summary>
    /// Gets the time series type name.
    /// </summary>
    public string TimeSeriesTypeName { get; init; }

    [Required]
    public required Guid EntityId { get; init; }

    /// <summary>
    /// DataAnnotations validation also rejects an empty or whitespace path here.
    /// </summary>
    [Required]
    public required string PropertyPath { get; init; }

    [Required]
    public required bool IsEmbedded { get; init; }

    /// <summary>
    /// These three names are optional and stay null unless set.
    /// </summary>
    public string EntityName { get; init; }

    public string PropertyName { get; init; }

    public string EntityType { get; init; }
}
