using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.BuildingBlocks;
using Lordetro.Em2s.Configuration.Common;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
///     Controller that expose action related to entities, without taking into account life cycle for entities.
/// </summary>
[ApiController]
[Route("api/em2s.configuration/mass-edit-entities")]
[ApiExplorerSettings(GroupName = ConfigurationApiGroupNames.DefaultV1)]
[ServiceFilter(typeof(LicenseCheckerFilter))]
[Grant(EmProfileGrant.AccessConfiguratorInReadOnlyMode)]
public class MassEditEntitiesController : ControllerBase
{
    /// <summary>
    /// One service serves every action; some calls cast it to IEntitiesControllerService to reach
    /// the members they need.
    /// </summary>
    private readonly IMassEditEntitiesControllerService entitiesControllerService;

    /// <summary>
    ///     Initializes a new instance of the <see cref="MassEditEntitiesController" /> class.
    /// </summary>
    /// <param name="entitiesControllerService">The service that allow to manage entity.</param>
    public MassEditEntitiesController(IMassEditEntitiesControllerService entitiesControllerService)
    {
        this.entitiesControllerService = entitiesControllerService;
    }

    /// <summary>
    ///     Gets the entities in database that match with the specified query.
    /// </summary>
    /// <param name="query">The query containing command to get entities.</param>
    /// <param name="includevalidationresults">true to include validation results (default false).</param>
    /// <returns>
    ///     An <see cref="OkResult"/> containing the list of entities, or a <see cref="BadRequestResult" />  if some error
    ///     occurs.
    /// </returns>
    [HttpPost("query/{includevalidationresults:bool}")]
    public ActionResult<EntityResult[]> GetEntities([FromBody] EntityQuery query,
        [FromRoute] bool includevalidationresults = false)
    {
        ValidationHelper.IsNotNull(query, nameof(query));
        // The service returns serialized JSON, so it is passed through as content rather than
        // serialized again by MVC.
        return Content(((IEntitiesControllerService)entitiesControllerService).GetEntities(query, includevalidationresults), "application/json")!;
    }

    /// <summary>
    ///     Creates an object passed in entity property of entity.
    /// </summary>
    /// <param name="info">The entity information.</param>
    /// <returns>A <see cref="CreateEntityResult" />.</returns>
    [HttpPost("new")]
    [Produces(typeof(object))]
    public ActionResult<object> CreateObject(CreateObjectInfo info)
    {
        ValidationHelper.IsNotNull(info, nameof(info));
        // The creation info is rejected when it names no data contract type to instantiate.
        ValidationHelper.IsNotNull(info.DataContractFullName, "dataContractFullName");

        return Content(entitiesControllerService.CreateObject(info), "application/json");
    }

    /// <summary>
    ///     Save the specified entities.
    /// </summary>
    /// <param name="jsonBody">The entities to save.</param>
    /// <returns>
    ///     The saved version of the specified entities.
    /// </returns>
    [HttpPost("save")]
    [Grant(EmProfileGrant.AccessConfiguratorInEdition)]
    public ActionResult<EntityResult[]> SaveEntities([FromBody] string jsonBody)
    {
        ValidationHelper.IsNotNull(jsonBody, nameof(jsonBody));
        // The body stays a raw JSON string and is handed to the service, which does its own
        // parsing.
        return Content(((IEntitiesControllerService)entitiesControllerService).SaveEntities(jsonBody, false, false), "application/json");
    }

    /// <summary>
    ///     Validates the metier level of the specified entities.
    /// </summary>
    /// <param name="jsonBody">The entities to validate.</param>
    /// <returns>
    ///     The saved version of the specified entities.
    /// </returns>
    [HttpPost("validate")]
    [Grant(EmProfileGrant.AccessConfiguratorInEdition)]
    public ActionResult<EntityResult[]> ValidateEntities([FromBody] string jsonBody)
    {
        ValidationHelper.IsNotNull(jsonBody, nameof(jsonBody));
        return Content(entitiesControllerService.ValidateEntities(jsonBody), "application/json");
    }

    /// <summary>
    ///     Delete specified entities.
    /// </summary>
    /// <param name="ids">The ids.</param>
    [HttpDelete("delete")]
    [Grant(EmProfileGrant.AccessConfiguratorInEdition)]
    public void DeleteEntities([FromBody] string[] ids)
    {
        ValidationHelper.IsNotNull(ids, nameof(ids));
        // Every id is parsed before anything is deleted, so one malformed id rejects the whole
        // request.
        var entityIds = ids.Select(id => ValidationHelper.IsValidGuid(id, nameof(ids))).ToArray();

        entitiesControllerService.DeleteEntities(entityIds);
    }

    /// <summary>
    ///     Moves entities to the specified parent.
    /// </summary>
    /// <param name="parent">The parent.</param>
    /// <param name="ids">The entities to move.</param>
    [HttpPost("move")]
    [Grant(EmProfileGrant.AccessConfiguratorInEdition)]
    public ActionResult MoveEntities(
        string parent,
        [FromBody] string[] ids)
    {
        ValidationHelper.IsNotNull(ids, nameof(ids));
        // An empty list of ids is rejected up front instead of being sent on as a move that does
        // nothing.
        if (ids.Length == 0) return BadRequest();

        // A missing or empty parent becomes a null parent id rather than a parse error.
        Guid? parentId = !string.IsNullOrEmpty(parent)
            ? ValidationHelper.IsValidGuid(parent, nameof(parent))
            : null;
        // All ids are parsed before the move begins, so a bad id fails the request before any
        // entity moves.
        var entityIds = ids.Select(id => ValidationHelper.IsValidGuid(id, nameof(ids))).ToArray();

        entitiesControllerService.MoveEntities(parentId, entityIds);

        return Ok();
    }

    /// <summary>
    ///     Get current user edition.
    /// </summary>
    [HttpGet("getCurrentUserConflicts")]
    [Grant(EmProfileGrant.AccessConfiguratorInEdition)]
    public ActionResult<ICollection<EntityDifferential>> GetCurrentUserConflicts()
    {
        // This uses the edition grant in addition to the read-only grant on the class.
        return Content(entitiesControllerService.GetCurrentUserConflicts(), "application/json");
    }
}
