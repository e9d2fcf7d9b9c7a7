// Stand-in for the platform: one validation message on an object.
namespace FendaVia.Em2s;

/// <summary>
/// One validation message, with the member paths it is about.
/// </summary>
public sealed class ObjectValidationError
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ObjectValidationError"/> class.
    /// </summary>
    public ObjectValidationError(ObjectValidationErrorType type, string message, IEnumerable<string>? memberNames = null)
    {
        this.Type = type;
        this.Message = message ?? string.Empty;
        this.MemberNames = (memberNames ?? Array.Empty<string>()).ToArray();
    }

    /// <summary>Gets the kind of message.</summary>
    public ObjectValidationErrorType Type { get; }

    /// <summary>Gets the message text.</summary>
    public string Message { get; }

    /// <summary>Gets the member paths the message is about.</summary>
    public IReadOnlyList<string> MemberNames { get; }

    /// <inheritdoc />
    public override string ToString() => $"{this.Type}: {this.Message}";
}
