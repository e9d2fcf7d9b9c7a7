// Stand-in for the platform: the state of the execution runtime.
namespace FendaVia.Em2s.Runtime;

/// <summary>
/// Runtime status.
/// </summary>
public enum RuntimeStatus
{
    /// <summary>No version runs.</summary>
    Stopped,

    /// <summary>A configuration version runs.</summary>
    Running,
}
