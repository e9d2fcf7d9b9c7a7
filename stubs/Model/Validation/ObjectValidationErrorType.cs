// Stand-in for the platform: the kinds of validation messages.
namespace FendaVia.Em2s;

/// <summary>
/// Kind of a validation message.
/// </summary>
public enum ObjectValidationErrorType
{
    /// <summary>The object is invalid.</summary>
    Failure,
}
