// Stand-in for the platform: a snapshot of the execution engine's state.
namespace FendaVia.Em2s.Execution;

/// <summary>
/// Execution state snapshot.
/// </summary>
/// <param name="State">The state.</param>
/// <param name="Simulation">The running simulation (null when stopped).</param>
public sealed record ExecutionStateInfo(ExecutionState State, SimulationInfo? Simulation);
