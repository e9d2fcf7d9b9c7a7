// Stand-in for the platform: the outcome of validating every entity of a configuration version.
using Lordetro.Em2s.Configuration.Common;

namespace FendaVia.Em2s.Configuration;

/// <summary>
/// Validation results of a configuration version: one entry per entity that has validation errors.
/// </summary>
public sealed class ConfigurationVersionValidationResults
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationVersionValidationResults"/> class.
    /// </summary>
    /// <param name="versionId">The validated version.</param>
    /// <param name="validatedEntitiesCount">How many entities were validated.</param>
    /// <param name="entitiesResults">The results of the entities that have errors.</param>
    public ConfigurationVersionValidationResults(int versionId, int validatedEntitiesCount, IEnumerable<ObjectValidationResults> entitiesResults)
    {
        this.VersionId = versionId;
        this.ValidatedEntitiesCount = validatedEntitiesCount;
        this.EntitiesResults = entitiesResults.ToArray();
        this.FailuresCount = this.EntitiesResults.Sum(r => r.Errors.Count(e => e.Type == ObjectValidationErrorType.Failure));
    }

    /// <summary>
    /// Gets the validated version identifier.
    /// </summary>
    public int VersionId { get; }

    /// <summary>
    /// Gets how many entities were validated.
    /// </summary>
    public int ValidatedEntitiesCount { get; }

    /// <summary>
    /// Gets the results of the entities that have validation errors.
    /// </summary>
    public IReadOnlyList<ObjectValidationResults> EntitiesResults { get; }

    /// <summary>
    /// Gets the number of failures (errors of type <see cref="ObjectValidationErrorType.Failure"/>).
    /// </summary>
    public int FailuresCount { get; }

    /// <summary>
    /// Gets a value indicating whether at least one entity has a failure.
    /// </summary>
    public bool HasErrors => this.FailuresCount > 0;

    /// <summary>
    /// Gets or sets a value indicating whether the operation that validated the version went through
    /// (version closed or applied); false when failures stopped it.
    /// </summary>
    public bool Succeeded { get; set; }

    /// <summary>
    /// Converts the results to their transfer shape.
    /// </summary>
    public ConfigurationVersionValidationResultsDto ToDto()
    {
        return new ConfigurationVersionValidationResultsDto
        {
            VersionId = this.VersionId,
            IsValid = !this.HasErrors,
            Succeeded = this.Succeeded,
            ValidatedEntitiesCount = this.ValidatedEntitiesCount,
            FailuresCount = this.FailuresCount,
            EntitiesResults = this.EntitiesResults.Select(r => new ObjectValidationResultsDto(r)).ToArray(),
        };
    }
}
