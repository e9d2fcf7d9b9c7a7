// Stand-in for the platform: the validation results of one entity.
using Lordetro.Em2s.Configuration.Common;

namespace FendaVia.Em2s;

/// <summary>
/// The validation messages of one entity.
/// </summary>
public sealed class ObjectValidationResults
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ObjectValidationResults"/> class.
    /// </summary>
    public ObjectValidationResults(IEntityBase entity, IEnumerable<ObjectValidationError> errors)
    {
        ArgumentNullException.ThrowIfNull(entity);
        this.EntityId = entity.Id;
        this.EntityName = entity.Name;
        this.Errors = (errors ?? Array.Empty<ObjectValidationError>()).ToArray();
    }

    /// <summary>Gets the validated entity's identifier.</summary>
    public Guid EntityId { get; }

    /// <summary>Gets the validated entity's name.</summary>
    public string? EntityName { get; }

    /// <summary>Gets the messages.</summary>
    public IReadOnlyList<ObjectValidationError> Errors { get; }

    /// <summary>
    /// Gets the client form of the results.
    /// </summary>
    public ObjectValidationResultsDto ToDto() => new(this);
}
