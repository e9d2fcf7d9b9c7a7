// Stand-in for the platform: the execution engine as the module sees it (its state only).
namespace FendaVia.Em2s.Execution;

/// <summary>
/// Execution manager.
/// </summary>
public interface IExecutionManager
{
    /// <summary>
    /// Gets the current execution state.
    /// </summary>
    ExecutionStateInfo ExecutionState { get; }
}
