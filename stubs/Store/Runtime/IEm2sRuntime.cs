// Stand-in for the platform: the execution runtime as the module sees it (its status only; the engine is not rebuilt).
namespace FendaVia.Em2s.Runtime;

/// <summary>
/// The execution runtime.
/// </summary>
public interface IEm2sRuntime
{
    /// <summary>
    /// Gets the runtime status.
    /// </summary>
    RuntimeStatus Status { get; }
}
