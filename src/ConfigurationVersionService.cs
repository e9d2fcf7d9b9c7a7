/*
 * Wraps IConfigurationVersionManager to create, open, close, validate, update and delete
 * configuration versions, and writes audit log entries for create, close and delete. Closing and
 * validation are queued on LongRunningQueue; their work uses a manager resolved inside a service
 * scope and reports progress through the job context. WaitEnd waits for a queued job's result by
 * id. The other operations call the injected manager directly. Closing, deleting and validating
 * first require a current version and throw InvalidOperationException when there is none.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Configuration.MultiUser;
using FendaVia.Em2s.Runtime;
using Lordetro.Em2s.Application.Audit;
using Lordetro.Em2s.Application.Configurator;
using Lordetro.Em2s.Configuration.Common;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Configuration version service.
/// </summary>
internal class ConfigurationVersionService : IConfigurationVersionService
{
    private readonly IAuditLogService auditLogService;
    private readonly IRootServiceProvider rootServiceProvider;
    private readonly IConfigurationVersionManager configurationVersionManager;
    private readonly LongRunningQueue longRunningQueue;

    public ConfigurationVersionService(
        IAuditLogService auditLogService,
        IRootServiceProvider rootServiceProvider,
        IConfigurationVersionManager configurationVersionManager,
        LongRunningQueue longRunningQueue)
    {
        this.auditLogService = auditLogService;
        this.rootServiceProvider = rootServiceProvider;
        this.configurationVersionManager = configurationVersionManager;
        this.longRunningQueue = longRunningQueue;
    }

    public LongRunningJob CloseCurrent()
    {
        // Checked before queuing, so a missing current version fails this call at once; the name
        // is kept for the audit entry.
        var current = GetCurrentVersion(true);

        // The queued work resolves its own manager under a service scope instead of using the
        // injected field.
        var operation = longRunningQueue.Execute(context => rootServiceProvider.RunUnderServiceScope<IConfigurationVersionManager, ConfigurationVersionValidationResultsDto>(
            versionManager =>
            versionManager.CloseCurrent(new()
            {
                Progress = context.Progress,
            }).ToDto()));

        // The audit entry is written once the job is queued, not when it completes, and the
        // returned task is not awaited.
        auditLogService.LogForCurrentUserAsync(ConfigurationVersionAuditLogDefinitions.ConfigurationVersionClosed, current.Name);
        return operation;
    }

    public ConfigurationVersion CreateNewVersion(string versionName = "", string versionDescription = "")
    {
        var versions = configurationVersionManager.Get(new ConfigurationVersionCriteria());
        // The default name uses the highest Id plus one: with Ids 3 and 7 the name is formatted
        // with 8, and with no versions with 1.
        var lastVersion = versions.OrderBy(v => v.Id).LastOrDefault();
        var id = 0;
        if (lastVersion is not null)
            id = lastVersion.Id;
        // A blank name or the literal "null" in any letter case counts as missing; the description
        // is handled the same way below.
        if (string.IsNullOrWhiteSpace(versionName) || versionName.Equals("null", StringComparison.InvariantCultureIgnoreCase))
        {
            versionName = ConfigurationResourcesUI.NewVersionName0.FormatCurrentCulture(id + 1);
        }

        var newVersion = new ConfigurationVersion(versionName);

        if (!string.IsNullOrWhiteSpace(versionDescription) && !versionDescription.Equals("null", StringComparison.InvariantCultureIgnoreCase))
        {
            newVersion.Description = versionDescription;
        }

        // An open current version is closed with default options before the new one is created;
        // when no versions exist at all the close is skipped.
        if (lastVersion is not null && GetCurrentVersion() is not null)
        {
            configurationVersionManager.CloseCurrent(new ConfigurationVersionClosingOptions());
        }

        configurationVersionManager.Create(newVersion);

        auditLogService.LogForCurrentUserAsync(ConfigurationVersionAuditLogDefinitions.ConfigurationVersionCreated, newVersion.Name);

        return newVersion;
    }

    public void DeleteCurrentVersion()
    {
        var current = GetCurrentVersion(true);

        configurationVersionManager.DeleteCurrent();

        auditLogService.LogForCurrentUserAsync(ConfigurationVersionAuditLogDefinitions.ConfigurationVersionDeleted, current.Name);
    }

    public ConfigurationVersion GetCurrentVersion()
    {
        return GetCurrentVersion(false);
    }

    public ConfigurationVersion[] GetVersions()
    {
        var versions = configurationVersionManager.Get(new ConfigurationVersionCriteria());
        return versions.OrderByDescending(p => p.Id).ToArray();
    }

    public ConfigurationVersion OpenLastVersion()
    {
        var versions = configurationVersionManager.Get(new ConfigurationVersionCriteria());
        var lastVersion = versions.OrderBy(v => v.Id).LastOrDefault();
        // Only the last version by Id can be reopened, and only if it has an end date and is not
        // linked to simulations.
        if (lastVersion is null || !lastVersion.EndDate.HasValue)
        {
            throw new InvalidOperationException(ConfigurationResourcesUI.NoClosedVersionFound);
        }

        if(lastVersion.IsLinkedToSimulations)
        {
            throw new InvalidOperationException(ConfigurationResourcesUI.UnableOpenVersionWhichContainsSimulation);
        }

        return configurationVersionManager.OpenLast();
    }

    public void UpdateVersion(string versionName = "", string versionDescription = "", int versionId = 0)
    {
        var version = GetVersion(versionId);
        // GetVersion throws when the id is unknown; an unsaved version is rejected here. A blank
        // name or description leaves that field unchanged.
        if (version?.IsNew ?? true)
        {
            throw new InvalidOperationException(ConfigurationResourcesUI.CannotUpdateVersionNotSaved);
        }

        if (!string.IsNullOrWhiteSpace(versionName))
        {
            version.Name = versionName;
        }

        if (!string.IsNullOrWhiteSpace(versionDescription))
        {
            version.Description = versionDescription;
        }

        configurationVersionManager.Update(version);
    }

    public LongRunningJob ValidateCurrentVersion()
    {
        // Called only as a guard; the current version itself is not used.
        GetCurrentVersion(true);

        // Validation runs with Force set, on a manager resolved in a service scope like
        // CloseCurrent.
        return longRunningQueue.Execute(context => rootServiceProvider.RunUnderServiceScope<IConfigurationVersionManager, ConfigurationVersionValidationResultsDto>(
            versionManager =>
            versionManager.ValidateCurrent(new()
            {
                Progress = context.Progress,
                Force = true,
            }).ToDto()));
    }

    public LongRunningJobResults<ConfigurationVersionValidationResultsDto> WaitEnd(LongRunningJob operation)
    {
        ValidationHelper.IsNotNull(operation);
        // Waits on the queue by the job's id and returns the typed validation results.
        return longRunningQueue.Wait<ConfigurationVersionValidationResultsDto>(operation.Id);
    }

    /// <summary>
    /// Gets user modification stats
    /// </summary>
    public UserModificationStats GetUserModificationStats()
    {
        return configurationVersionManager.GetUserModificationStats();
    }

    /// <summary>
    /// With the flag set, a missing current version throws; otherwise null is returned.
    /// </summary>
    private ConfigurationVersion GetCurrentVersion(bool throwExceptionIfNotExist)
    {
        var currentVersion = configurationVersionManager.GetCurrent();
        if (currentVersion is null && throwExceptionIfNotExist)
        {
            throw new InvalidOperationException(ConfigurationResourcesUI.NoCurrentVersion);
        }

        return currentVersion;
    }

    private ConfigurationVersion GetVersion(int id)
    {
        var criteria = new ConfigurationVersionCriteria() { VersionId = id };
        // SingleOrDefault throws if more than one version matches the id.
        var version = configurationVersionManager.Get(criteria).SingleOrDefault();
        if (version is null)
        {
            throw new InvalidOperationException($"Configuration version '{id}' does not exists.");
        }
        return version;
    }
}
