// Stand-in for the platform: one message of a synchronization; named by the provider result, so it lives here
// in the namespace the module reads it from.
using FendaVia.Em2s.Configuration.Services.AssetProvider;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// A synchronization message, global or about one entity.
/// </summary>
public class AssetSynchronizationLog
{
    /// <summary>
    /// Creates a log.
    /// </summary>
    /// <param name="severity">The severity.</param>
    /// <param name="message">The message text.</param>
    /// <param name="entityId">The entity the message is about, or null for a global message.</param>
    /// <param name="entityName">The name of that entity.</param>
    /// <param name="additionalFieldValues">Values of the additional log fields.</param>
    public AssetSynchronizationLog(
        Severity severity,
        string message,
        Guid? entityId,
        string? entityName = null,
        IEnumerable<AssetAdditionalFieldValue>? additionalFieldValues = null)
    {
        this.Severity = severity;
        this.Message = message;
        this.EntityId = entityId;
        this.EntityName = entityName;
        this.AdditionalFieldValues = additionalFieldValues?.ToArray() ?? Array.Empty<AssetAdditionalFieldValue>();
    }

    /// <summary>
    /// The severity.
    /// </summary>
    public Severity Severity { get; }

    /// <summary>
    /// The message text.
    /// </summary>
    public string Message { get; }

    /// <summary>
    /// The entity the message is about, or null.
    /// </summary>
    public Guid? EntityId { get; }

    /// <summary>
    /// The name of that entity, or null.
    /// </summary>
    public string? EntityName { get; }

    /// <summary>
    /// Values of the additional log fields.
    /// </summary>
    public IReadOnlyCollection<AssetAdditionalFieldValue> AdditionalFieldValues { get; }
}
