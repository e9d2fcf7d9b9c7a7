/*
 * Provides an HTTP API over configuration entities and hands each request to
 * IEntitiesControllerService after checking its arguments. The class-level grant lets reads
 * through with read-only configurator access. The create, save, validate, delete, move, conflict
 * and duplicate actions also require edition rights. Most service calls return JSON text, which is
 * written through Content as application/json, while the declared ActionResult types describe the
 * response. Query and save can run under the "workspace" identity context, which
 * ExecuteOrNotUnderWorkspaceContext sets before the service call and resets after it.
 */
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.Web.API.Abstractions.Map.Contracts;
using Lordetro.Em2s.Asset.Abstractions.Services;

namespace Lordetro.Em2s.Configuration.Services;

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using Lordetro.Em2s.Application.BuildingBlocks;
using Lordetro.Em2s.Application.BuildingBlocks.Modularity;
using Lordetro.Em2s.Application.Configurator;
using Lordetro.Em2s.Configuration.Common;

[ApiController]
[Route("api/em2s.configuration/entities")]
[ServiceFilter(typeof(LicenseCheckerFilter))]
[ApiExplorerSettings(GroupName = ConfigurationApiGroupNames.DefaultV1)]
[Grant(EmProfileGrant.AccessConfiguratorInReadOnlyMode)]
public class EntitiesController : ControllerBase
{
    private readonly IEntitiesControllerService entitiesControllerService;
    private readonly MultiUserConfigurationOptions multiUserConfigurationOptions;
    /// <summary>
    /// Used only to switch into and out of the workspace context around the query and save calls.
    /// </summary>
    private readonly IScopedConfigurationUserIdentityProvider configurationUserIdentityProvider;

    public EntitiesController(
        IEntitiesControllerService entitiesControllerService,
        MultiUserConfigurationOptions multiUserConfigurationOptions,
        IScopedConfigurationUserIdentityProvider configurationUserIdentityProvider)
    {
        this.entitiesControllerService = entitiesControllerService;
        this.multiUserConfigurationOptions = multiUserConfigurationOptions;
        this.configurationUserIdentityProvider = configurationUserIdentityProvider;
    }

    [HttpPost("query/{includevalidationresults:bool}/{fromWorkspace:bool}")]
    public ActionResult<EntityResult[]> GetEntities([FromBody] EntityQuery query,
                                                    [FromRoute] bool includevalidationresults = false,
                                                    [FromRoute] bool fromWorkspace = false)
    {
        ValidationHelper.IsNotNull(query, nameof(query));

        // The service call sits inside the lambda, so it runs while the workspace context is in
        // force whenever that context is requested.
        return ExecuteOrNotUnderWorkspaceContext(() =>
        {
            return Content(this.entitiesControllerService.GetEntities(query, includevalidationresults), "application/json");
        }, fromWorkspace);
    }

    [HttpGet("dependencies/{referenceId:Guid}")]
    public ActionResult<EntityDependenciesResult> GetReferencingEntities(Guid referenceId)
    {
        return this.entitiesControllerService.GetReferencingEntities(referenceId);
    }

    [HttpPost("new")]
    [Produces(typeof(object))]
    [Grant(EmProfileGrant.AccessConfiguratorInEdition)]
    public ActionResult<object> CreateObject(CreateObjectInfo info)
    {
        ValidationHelper.IsNotNull(info, nameof(info));
        ValidationHelper.IsNotNull(info.DataContractFullName, "dataContractFullName");

        // The service returns the new object already serialized, so it is passed through unchanged
        // as JSON.
        var serializedNewObject = this.entitiesControllerService.CreateObject(info);
            
        return Content(serializedNewObject, "application/json");
        }

    [HttpPost("save/{fromWorkspace:bool}")]
    [Grant(EmProfileGrant.AccessConfiguratorInEdition)]
    public ActionResult<EntityResult[]> SaveEntities([FromBody] string jsonBody, [FromRoute] bool fromWorkspace = false)
    {
        ValidationHelper.IsNotNull(jsonBody, nameof(jsonBody));

        return ExecuteOrNotUnderWorkspaceContext(() =>
        {
            // fromWorkspace is passed on as well as used for the context switch, and the
            // saved entities are validated.
            var result = entitiesControllerService.SaveEntities(jsonBody, fromWorkspace, validateEntities: true);
            return Content(result, "application/json");
        }, fromWorkspace);
    }

    [HttpPost("validate")]
    [Grant(EmProfileGrant.AccessConfiguratorInEdition)]
    public ActionResult<EntityResult[]> ValidateEntities([FromBody] string jsonBody)
    {
        ValidationHelper.IsNotNull(jsonBody, nameof(jsonBody));

        // This action only validates: unlike save, it takes no fromWorkspace switch.
        return Content(this.entitiesControllerService.ValidateEntities(jsonBody), "application/json");
    }

    [HttpDelete("delete")]
    [Grant(EmProfileGrant.AccessConfiguratorInEdition)]
    public void DeleteEntities([FromBody] string[] ids)
    {
        ValidationHelper.IsNotNull(ids, nameof(ids));

        // All ids are converted to Guids, each checked under the name ids, before the service is
        // called.
        var guids = ids.Select(id => ValidationHelper.IsValidGuid(id, nameof(ids))).ToArray();

        this.entitiesControllerService.DeleteEntities(guids);
    }

    [HttpPost("move")]
    [Grant(EmProfileGrant.AccessConfiguratorInEdition)]
    public ActionResult MoveEntities(string parent, [FromBody] string[] ids)
    {
        ValidationHelper.IsNotNull(ids, nameof(ids));

        // An empty list gets a 400 response before any parsing or service call.
        if (ids.Length == 0)
        {
            return this.BadRequest();
        }

        // A null or empty parent becomes a null new parent. The cast to Guid? gives both branches
        // of the conditional the same type.
        var newParent = !string.IsNullOrEmpty(parent)
                            ? ValidationHelper.IsValidGuid(parent, nameof(parent)) as Guid?
                            : null;

        var toMove = ids.Select(id => ValidationHelper.IsValidGuid(id, nameof(ids))).ToArray();

        this.entitiesControllerService.MoveEntities(newParent, toMove);

        return this.Ok();
    }

    [HttpGet("getCurrentUserConflicts")]
    [Grant(EmProfileGrant.AccessConfiguratorInEdition)]
    public ActionResult<ICollection<EntityDifferential>> GetCurrentUserConflicts()
    {
        // The null-conditional treats missing options as disabled. In that case the body is an
        // empty string, still labelled application/json.
        if (multiUserConfigurationOptions?.Enabled == true)
        {
            return Content(entitiesControllerService.GetCurrentUserConflicts(), "application/json");
        }

        return this.Content(string.Empty, "application/json");
    }

    [HttpPost("duplicate")]
    [Grant(EmProfileGrant.AccessConfiguratorInEdition)]
    public void DuplicateEntityTree([FromBody] DuplicationQuery query)
    {
        entitiesControllerService.DuplicateEntityTree(query);
    }

    private TResult ExecuteOrNotUnderWorkspaceContext<TResult>(Func<TResult> action, bool fromWorkspace)
    {
        // Without the flag, the action runs in the current context and nothing is reset.
        if (!fromWorkspace)
        {
            return action();
        }

        try
        {
            configurationUserIdentityProvider.SetContext("workspace");
            return action();
        }
        finally
        {
            // This sits in finally, so the context is reset even when the action throws. That
            // keeps later work on this scoped provider out of the workspace context.
            configurationUserIdentityProvider.ResetContext();
        }
    }
}
