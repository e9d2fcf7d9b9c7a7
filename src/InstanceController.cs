/*
 * Exposes endpoints to read the running configuration version, start applying a version as a
 * background job and wait for that job. Applying places work on a long-running queue, and the job
 * resolves its services inside a new service scope. For that reason the caller's user is read
 * during the request and set again on the scoped identity provider. Clients call applyVersion
 * first, then pass the returned job to applyVersion/Wait to get the validation results.
 */
using Microsoft.AspNetCore.Mvc;
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.BuildingBlocks;
using Lordetro.Em2s.Configuration.Common;
using FendaVia.Em2s;
using FendaVia.Em2s.Runtime;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Instance Controller
/// </summary>
[ApiController]
[Route("api/em2s.configuration/instance")]
[ApiExplorerSettings(GroupName = ConfigurationApiGroupNames.DefaultV1)]
public class InstanceController : ControllerBase
{
    private readonly IConfigurationUserIdentityProvider configurationUserIdentityProvider;
    private readonly IConfigurationUserScope configurationUserScope;
    private readonly IEm2sRuntime em2sRuntime;
    private readonly IExecutionVersionManager executionVersionManager;
    private readonly LongRunningQueue longRunningQueue;
    private readonly IRootServiceProvider rootServiceProvider;

    public InstanceController(
        IExecutionVersionManager executionVersionManager,
        LongRunningQueue longRunningQueue,
        IEm2sRuntime em2sRuntime,
        IConfigurationUserIdentityProvider configurationUserIdentityProvider,
        IConfigurationUserScope configurationUserScope,
        IRootServiceProvider rootServiceProvider)
    {
        this.longRunningQueue = longRunningQueue;
        this.em2sRuntime = em2sRuntime;
        this.configurationUserIdentityProvider = configurationUserIdentityProvider;
        this.configurationUserScope = configurationUserScope;
        this.rootServiceProvider = rootServiceProvider;
        this.executionVersionManager = executionVersionManager;
    }

    [HttpGet("getRunningVersion")]
    public async Task<ConfigurationVersionDto> GetRunningVersion()
    {
        // A stopped runtime reports no running version without querying the version manager.
        if (em2sRuntime.Status == RuntimeStatus.Stopped)
        {
            return null;
        }

        var version = await executionVersionManager.GetRunningVersionAsync();

        return version is null ? null : new ConfigurationVersionDto(version);
    }

    [HttpPost("applyVersion")]
    [Grant(EmProfileGrant.AccessConfiguratorInEdition)]
    [ServiceFilter(typeof(LicenseCheckerFilter))]
    public LongRunningJob ApplyVersion(int? version)
    {
        configurationUserScope.SetContext(ConfigurationUserContext.Testing);
        // The user is captured here because the queued job runs later in a separate scope, where
        // it cannot read this request's identity.
        var user = configurationUserIdentityProvider.GetUser();

        // The async apply is run synchronously inside the queue callback, and context.Progress
        // lets the job report progress to anyone waiting on it.
        return longRunningQueue.Execute((context) => AsyncHelper.RunSynchronously(() =>
            rootServiceProvider.RunUnderServiceScopeAsync<IScopedConfigurationUserIdentityProvider, IExecutionVersionManager, ConfigurationVersionValidationResultsDto>(
                (idp, evm) =>
                {
                    idp.SetUser(user);
                    return evm.ApplyAsync(new ConfigurationVersionApplicationContext
                    {
                        VersionId = version,
                        Progress = context.Progress,
                        User = user
                    });
                })));
    }

    [HttpPost("applyVersion/Wait")]
    [ServiceFilter(typeof(LicenseCheckerFilter))]
    public ActionResult<LongRunningJobResults<ConfigurationVersionValidationResultsDto>> WaitApplyVersion(LongRunningJob operation)
    {
        // A null job is rejected before the queue is touched.
        ValidationHelper.IsNotNull(operation, nameof(operation));

        try
        {
            // Returns the job's results typed as validation results. An unknown job id becomes a
            // 404 with the localized not-found message.
            return longRunningQueue.Wait<ConfigurationVersionValidationResultsDto>(operation.Id);
        }
        catch (LongRunningOperationNotFoundException)
        {
            return NotFound(ConfigurationResources.OperationNotFound);
        }
    }
}
