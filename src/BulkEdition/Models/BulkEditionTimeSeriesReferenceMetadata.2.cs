using System.ComponentModel.DataAnnotations;

namespace Lordetro.Em2s.Configuration.Services.BulkEdition.Models;

public record BulkEditionTimeSeriesReferenceMetadata
{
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
