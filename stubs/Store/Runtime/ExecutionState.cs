// Stand-in for the platform: the state of the execution (simulation) engine.
namespace FendaVia.Em2s.Execution;

/// <summary>
/// Execution state.
/// </summary>
public enum ExecutionState
{
    /// <summary>Nothing executes.</summary>
    Stopped,

    /// <summary>A simulation of a configuration version executes.</summary>
    Started,
}
