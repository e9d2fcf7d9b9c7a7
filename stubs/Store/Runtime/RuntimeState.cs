// Stand-in for the platform: the execution runtime's state; the engine is not rebuilt, only which version runs is kept.
using FendaVia.Em2s.Execution;

namespace FendaVia.Em2s.Runtime;

/// <summary>
/// Runtime stand-in (one per process): records the applied version and reports it as running.
/// </summary>
internal sealed class RuntimeState : IEm2sRuntime, IExecutionManager
{
    private readonly object sync = new();
    private ExecutionStateInfo state = new(Execution.ExecutionState.Stopped, null);

    /// <inheritdoc />
    public RuntimeStatus Status
    {
        get
        {
            lock (this.sync)
            {
                return this.state.State == Execution.ExecutionState.Started ? RuntimeStatus.Running : RuntimeStatus.Stopped;
            }
        }
    }

    /// <inheritdoc />
    public ExecutionStateInfo ExecutionState
    {
        get
        {
            lock (this.sync)
            {
                return this.state;
            }
        }
    }

    /// <summary>
    /// Makes the runtime run a version (replacing the one that ran).
    /// </summary>
    public void Run(int versionId)
    {
        lock (this.sync)
        {
            this.state = new ExecutionStateInfo(Execution.ExecutionState.Started, new SimulationInfo(versionId));
        }
    }
}
