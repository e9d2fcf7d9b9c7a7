using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Runtime.Services;
using Lordetro.Em2s.Configuration.Common;
using Lordetro.Em2s.Configuration.Context;
using Lordetro.Em2s.Configuration.Services.Metrics;

namespace Lordetro.Em2s.Configuration.Services;

/// <inheritdoc cref="IExecutionVersionManager" />
[ExcludeFromCodeCoverage]
public class ExecutionVersionManager : IExecutionVersionManager
{
    private readonly IConfigurationVersionManager versionManager;
    private readonly IExecutionManager executionManager;
    private readonly IRuntimeVersionManager runtimeVersionManager;
    private readonly ConfigurationToolInstrumentation configurationToolInstrumentation;

    /// <summary>
    ///     Initializes a new instance of the <see cref="ExecutionVersionManager" /> class.
    /// </summary>
    /// <param name="versionManager">The version manager.</param>
    /// <param name="executionManager">The execution manager.</param>
    /// <param name="runtimeVersionManager">The <see cref="IRuntimeVersionManager" />.</param>
    /// <param name="configurationToolInstrumentation">The <see cref="ConfigurationToolInstrumentation" />.</param>
    public ExecutionVersionManager(
        IConfigurationVersionManager versionManager,
        IExecutionManager executionManager,
        IRuntimeVersionManager runtimeVersionManager,
        ConfigurationToolInstrumentation configurationToolInstrumentation)
    {
        this.versionManager = versionManager;
        this.executionManager = executionManager;
        this.runtimeVersionManager = runtimeVersionManager;
        this.configurationToolInstrumentation = configurationToolInstrumentation;
    }

    /// <summary>
    ///     Gets the running version asynchronous.
    /// </summary>
    /// <returns>
    ///     A task containing the running version or null if no version is running
    /// </returns>
    public Task<ConfigurationVersion?> GetRunningVersionAsync()
    {
        // Only a started execution counts as running; any other state returns null without
        // querying versions.
        if (executionManager.ExecutionState.State != ExecutionState.Started)
            return Task.FromResult<ConfigurationVersion?>(null);
        // The running version is looked up by the version id of the current simulation.
        var id = executionManager.ExecutionState.Simulation.VersionId;
        var criteria = new ConfigurationVersionCriteria
        {
            VersionId = id
        };
        // When no stored version matches the id, this still yields null.
        return Task.FromResult(versionManager.Get(criteria).FirstOrDefault());
    }

    /// <summary>
    ///     Applies the version.
    /// </summary>
    /// <param name="context">Configuration version Application parameters</param>
    /// <returns>
    ///     Task of ConfigurationVersionValidationResults.
    /// </returns>
    public async Task<ConfigurationVersionValidationResultsDto> ApplyAsync(ConfigurationVersionApplicationContext context)
    {
        ValidationHelper.IsNotNull(context, nameof(context));
        // The stopwatch covers only the runtime apply call, not validation or the conversion to a
        // DTO.
        var configurationVersionStopwatch = new System.Diagnostics.Stopwatch();
        configurationVersionStopwatch.Start();
        var applicationResult = 
            await runtimeVersionManager.ApplyAsync(context.VersionId, context.Progress, context.User);
        // The stopwatch is stopped before metrics are recorded so the reported time excludes
        // recording itself.
        configurationVersionStopwatch.Stop();
        
        // Duration is reported in milliseconds together with the apply result, under the context
        // username or its default.
        configurationToolInstrumentation.EndOfVersionApplication(
            context.GetUsernameOrDefault(),
            configurationVersionStopwatch.Elapsed.TotalMilliseconds, applicationResult);
        
        return applicationResult.ToDto();
    }
}
