// Stand-in for the platform: severity of a log or synchronization message.
namespace Lordetro.Em2s;

/// <summary>
/// Severity of a message.
/// </summary>
public enum Severity
{
    /// <summary>Information.</summary>
    Information,

    /// <summary>Warning.</summary>
    Warning,

    /// <summary>Error.</summary>
    Error,
}
