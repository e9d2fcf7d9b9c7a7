// Stand-in for the platform: the simulation the execution engine runs.
namespace FendaVia.Em2s.Execution;

/// <summary>
/// The running simulation.
/// </summary>
/// <param name="VersionId">The configuration version the simulation runs.</param>
public sealed record SimulationInfo(int VersionId);
