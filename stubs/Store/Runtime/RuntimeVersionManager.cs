// Stand-in for the platform: applies a configuration version to the runtime stand-in after validating it.
using FendaVia.Em2s.Configuration;
using Lordetro.Em2s.Configuration.Common;
using Microsoft.Extensions.Logging;

namespace FendaVia.Em2s.Runtime.Services;

/// <summary>
/// Scoped <see cref="IRuntimeVersionManager"/>: validates the version (forced) and, when it has no failures,
/// records it as the running version and marks it as linked to simulations.
/// </summary>
internal sealed class RuntimeVersionManager : IRuntimeVersionManager
{
    private readonly ConfigurationStore store;
    private readonly ConfigurationVersionManager versionManager;
    private readonly RuntimeState runtime;
    private readonly ILogger<RuntimeVersionManager> logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="RuntimeVersionManager"/> class.
    /// </summary>
    public RuntimeVersionManager(ConfigurationStore store, ConfigurationVersionManager versionManager, RuntimeState runtime, ILogger<RuntimeVersionManager> logger)
    {
        this.store = store;
        this.versionManager = versionManager;
        this.runtime = runtime;
        this.logger = logger;
    }

    /// <inheritdoc />
    public Task<ConfigurationVersionValidationResults> ApplyAsync(int? versionId, IProgress<decimal>? progress, ConfigurationUser? user)
    {
        // The current version, when there is one, is the last version.
        var id = versionId ?? this.store.Read(versions => ConfigurationStore.Last(versions)?.Version.Id)
            ?? throw new InvalidOperationException("There is no configuration version to apply.");

        var results = this.versionManager.Validate(id, progress, force: true);
        if (results.HasErrors)
        {
            this.logger.LogWarning("Configuration version {VersionId} not applied: {FailuresCount} validation failure(s).", id, results.FailuresCount);
            return Task.FromResult(results);
        }

        results.Succeeded = this.store.Write(versions =>
        {
            var stored = ConfigurationStore.Find(versions, id);
            if (stored is null)
            {
                return false;
            }

            stored.Version.IsLinkedToSimulations = true;
            this.runtime.Run(id);
            return true;
        });

        this.logger.LogInformation("Configuration version {VersionId} applied by {User}.", id, user?.Identity ?? "system");
        return Task.FromResult(results);
    }
}
