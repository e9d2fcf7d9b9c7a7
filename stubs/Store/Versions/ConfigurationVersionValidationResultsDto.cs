// Stand-in for the platform: transfer shape of a configuration version validation.
using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Common;

/// <summary>
/// Transfer shape of <see cref="FendaVia.Em2s.Configuration.ConfigurationVersionValidationResults"/>.
/// </summary>
public class ConfigurationVersionValidationResultsDto
{
    /// <summary>
    /// Gets or sets the validated version identifier.
    /// </summary>
    public int VersionId { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether no entity has a failure.
    /// </summary>
    public bool IsValid { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the operation (close, apply) went through.
    /// </summary>
    public bool Succeeded { get; set; }

    /// <summary>
    /// Gets or sets how many entities were validated.
    /// </summary>
    public int ValidatedEntitiesCount { get; set; }

    /// <summary>
    /// Gets or sets the number of failures.
    /// </summary>
    public int FailuresCount { get; set; }

    /// <summary>
    /// Gets or sets the results of the entities that have validation errors.
    /// </summary>
    public ObjectValidationResultsDto[] EntitiesResults { get; set; } = Array.Empty<ObjectValidationResultsDto>();
}
