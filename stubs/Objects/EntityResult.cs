// Stand-in for the platform: an entity returned to the client with its validation results.
using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Common;

/// <summary>
/// An entity and, when asked for, its validation results.
/// </summary>
public class EntityResult
{
    /// <summary>
    /// Initializes a new instance of the <see cref="EntityResult"/> class without validation results.
    /// </summary>
    public EntityResult(EntityBase entity)
        : this(entity, null)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="EntityResult"/> class.
    /// </summary>
    [Newtonsoft.Json.JsonConstructor]
    public EntityResult(EntityBase entity, ObjectValidationResultsDto? validationResults)
    {
        this.Entity = entity;
        this.ValidationResults = validationResults;
    }

    /// <summary>
    /// Gets the entity.
    /// </summary>
    public EntityBase Entity { get; }

    /// <summary>
    /// Gets the validation results, null when they were not asked for.
    /// </summary>
    public ObjectValidationResultsDto? ValidationResults { get; }
}
