// Stand-in for the platform: the validation results of one entity as sent to the client.
using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Common;

/// <summary>
/// Client form of <see cref="ObjectValidationResults"/>.
/// </summary>
public sealed class ObjectValidationResultsDto
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ObjectValidationResultsDto"/> class, empty (deserialization).
    /// </summary>
    public ObjectValidationResultsDto()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ObjectValidationResultsDto"/> class from results.
    /// </summary>
    public ObjectValidationResultsDto(ObjectValidationResults results)
    {
        ArgumentNullException.ThrowIfNull(results);
        this.EntityId = results.EntityId;
        this.EntityName = results.EntityName;
        this.Errors = results.Errors
            .Select(e => new ObjectValidationErrorDto { Type = e.Type, Message = e.Message, MemberNames = e.MemberNames.ToArray() })
            .ToArray();
    }

    /// <summary>Gets or sets the entity identifier.</summary>
    public Guid EntityId { get; set; }

    /// <summary>Gets or sets the entity name.</summary>
    public string? EntityName { get; set; }

    /// <summary>Gets or sets the messages.</summary>
    public ObjectValidationErrorDto[] Errors { get; set; } = Array.Empty<ObjectValidationErrorDto>();

    /// <summary>Gets a value indicating whether a message is a failure.</summary>
    public bool HasErrors => this.Errors.Any(e => e.Type == ObjectValidationErrorType.Failure);
}

/// <summary>
/// Client form of <see cref="ObjectValidationError"/>.
/// </summary>
public sealed class ObjectValidationErrorDto
{
    /// <summary>Gets or sets the kind of message.</summary>
    public ObjectValidationErrorType Type { get; set; }

    /// <summary>Gets or sets the message text.</summary>
    public string Message { get; set; } = string.Empty;

    /// <summary>Gets or sets the member paths.</summary>
    public string[] MemberNames { get; set; } = Array.Empty<string>();
}
