// Stand-in for the platform: reports the runtime dependency of an entity (the version the runtime runs holds it).
using FendaVia.Em2s.Execution;
using Lordetro.Em2s.Configuration.Common;

namespace FendaVia.Em2s.Configuration;

/// <summary>
/// <see cref="IEntityDependenciesProvider"/> of the runtime stand-in: an entity of the running version is used by the runtime.
/// </summary>
internal sealed class RunningVersionEntityDependenciesProvider : IEntityDependenciesProvider
{
    /// <summary>
    /// The type display name given to the running version in the results.
    /// </summary>
    private const string RunningVersionTypeDisplayName = "Running configuration version";

    private readonly ConfigurationStore store;
    private readonly IExecutionManager executionManager;

    /// <summary>
    /// Initializes a new instance of the <see cref="RunningVersionEntityDependenciesProvider"/> class.
    /// </summary>
    public RunningVersionEntityDependenciesProvider(ConfigurationStore store, IExecutionManager executionManager)
    {
        this.store = store;
        this.executionManager = executionManager;
    }

    /// <inheritdoc />
    public Task<IEnumerable<EntityDependencyAdditionalResult>> GetDependenciesAsync(EntityBase entity)
    {
        ArgumentNullException.ThrowIfNull(entity);
        var state = this.executionManager.ExecutionState;
        if (state.State != ExecutionState.Started || state.Simulation is null)
        {
            return Task.FromResult(Enumerable.Empty<EntityDependencyAdditionalResult>());
        }

        var dependency = this.store.Read(versions =>
        {
            var running = ConfigurationStore.Find(versions, state.Simulation.VersionId);
            return running is not null && running.Entities.ContainsKey(entity.Id)
                ? new EntityDependencyAdditionalResult(running.Version.Id.ToString(System.Globalization.CultureInfo.InvariantCulture), running.Version.Name, RunningVersionTypeDisplayName, true)
                : null;
        });

        return Task.FromResult(dependency is null ? Enumerable.Empty<EntityDependencyAdditionalResult>() : new[] { dependency });
    }
}
