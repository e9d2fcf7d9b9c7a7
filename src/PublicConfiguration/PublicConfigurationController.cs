using System.Net;

using Microsoft.AspNetCore.Mvc;

using NSwag.Annotations;

using FendaVia.Em2s;
using FendaVia.Em2s.Metadata;

using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.BuildingBlocks;
using Lordetro.Em2s.Application.Modularity;
using Lordetro.Em2s.Configuration.Common;
using Lordetro.Em2s.Configuration.Services.ConfigurationTree;

namespace Lordetro.Em2s.Configuration.Services.PublicConfiguration;

/// <summary>
/// Contrôleur de l'API publique de configuration.
/// </summary>
[ApiController]
[Route("api/public.configuration")]
[ServiceFilter(typeof(LicenseCheckerFilter))]
[PublicApiController]
[ApiExplorerSettings(GroupName = ConfigurationApiGroupNames.PublicApiV1)]
[Grant(EmProfileGrant.AccessConfiguratorInEdition)]
public class PublicConfigurationController(IModelMetadata modelMetadata,
                                           IEntityRepository entityRepository,
                                           IConfigurationTreeService configurationTreeService)
    : ControllerBase
{
    /// <summary>
    /// Gets the name of the types.
    /// </summary>
    /// <returns>The types names.</returns>
    [HttpGet("getTypeNames")]
    [SwaggerResponse(HttpStatusCode.OK, typeof(ActionResult))]
    public Task<IReadOnlyCollection<TypeNames>> GetTypeNames()
    {
        // Only concrete, non-generic EntityBase types are listed, since only those can be
        // instantiated by createEntity; ordering by assembly then full name keeps the list stable
        // between calls.
        return Task.FromResult<IReadOnlyCollection<TypeNames>>(modelMetadata
            .Types.Where(t => t.ClrType.IsAssignableTo(typeof(EntityBase))
                              && !t.ClrType.IsAbstract
                              && !t.ClrType.IsGenericType)
            .OrderBy(t => t.ClrType.Assembly.FullName)
            .ThenBy(t => t.ClrType.FullName)
            .Select(t => new TypeNames
            {
                Name = t.Name,
                FullName = t.ClrType.FullName!,
                AssemblyQualifiedName = t.FullName,
                DisplayName = modelMetadata.GetDisplayName(t.ClrType)
            })
            .ToArray());
    }

    /// <summary>
    /// Create an entity.
    /// </summary>
    /// <param name="typeName">The entity type name. It can be the simple name of the type (nuget types cannot be accessed with this), the full qualified name (ie with namespace) or the AssemblyQualifiedName (in case there is name collision on the type name).</param>
    /// <param name="entityName">The entity name.</param>
    /// <param name="parentId">The parent object</param>
    /// <returns>The entity id.</returns>
    /// <remarks>If <paramref name="parentId"/> is given, it must be the identifier of an existing entity, and the created entity type must be allowed
    /// as a child for that entity. A subset of the rules that apply to metadata configuration are enforced.
    /// The user might also need the modify rights on the parent entity.</remarks>
    [HttpPost("createEntity")]
    [SwaggerResponse(HttpStatusCode.OK, typeof(ActionResult))]
    [SwaggerResponse(HttpStatusCode.BadRequest, typeof(ActionResult))]
    [SwaggerResponse(HttpStatusCode.BadRequest, typeof(ActionResult))]
    public Task<ActionResult<Guid>> CreateEntityAsync([FromQuery] string typeName,
                                                      [FromQuery] string entityName,
                                                      [FromQuery] Guid? parentId = null)
    {
        // Validation reports through ModelState instead of throwing; typeMetadata is only set when
        // the type lookup succeeds.
        CheckCreateEntityRequestArgs(typeName, entityName, parentId, out TypeMetadataBase typeMetadata);
        // Any single error stops creation; the checks below return after their first error, so at
        // most one is reported.
        if (ModelState.ErrorCount > 0)
        {
            return Task.FromResult<ActionResult<Guid>>(ValidationProblem(ModelState));
        }

        // The type is passed by data-contract name, not CLR type; the entity is saved immediately,
        // so a successful response means it is persisted.
        EntityBase newEntity = (EntityBase)entityRepository.CreateObject(new CreateObjectInfo
        {
            DataContractFullName = typeMetadata.DataContractFullName,
            EntityName = entityName,
            ParentId = parentId,
            SaveEntityAfterCreate = true
        });

        return Task.FromResult<ActionResult<Guid>>(Ok(newEntity.Id));
    }

    /// <summary>
    /// Deletes an entity.
    /// </summary>
    /// <param name="entityId">The entity identifier.</param>
    /// <returns>No content (or bad request problem details if anything goes wrong).</returns>
    /// <remarks>The user only requires the entity being deleted for deletion rights. All dependences 
    /// must be removed prior to deletion. The entity is not required to conform with customization rules.</remarks>
    [HttpDelete("deleteEntity")]
    [SwaggerResponse(HttpStatusCode.OK, typeof(ActionResult))]
    [SwaggerResponse(HttpStatusCode.BadRequest, typeof(ActionResult))]
    public Task<ActionResult> DeleteEntityAsync([FromQuery] Guid entityId)
    {
        // All deletion checks, including blocking dependencies, run before anything is removed.
        CheckDeleteEntityRequestArgs(entityId);
        if (ModelState.ErrorCount > 0)
        {
            // Each blocking dependency adds its own error, so the problem details can list several
            // entries.
            return Task.FromResult(ValidationProblem(ModelState));
        }

        entityRepository.DeleteEntities([entityId]);

        return Task.FromResult((ActionResult)Ok());
    }

    private void CheckCreateEntityRequestArgs(string typeName,
                                              string entityName,
                                              Guid? parentId,
                                              out TypeMetadataBase typeMetadata)
    {
        // Assigned so every early return satisfies the out parameter; callers must check
        // ModelState before using it.
        typeMetadata = null!;
        if (string.IsNullOrEmpty(typeName))
        {
            ModelState.AddModelError(PublicConfigurationApiErrorCode.EntityTypeMissing, "Entity type is mandatory");
            return;
        }

        if (!TryGetEntityType(typeName, out typeMetadata))
        {
            return;
        }

        // Only the types getTypeNames lists can be created.
        if (!typeMetadata.ClrType.IsAssignableTo(typeof(EntityBase)) || typeMetadata.ClrType.IsAbstract)
        {
            ModelState.AddModelError(PublicConfigurationApiErrorCode.EntityTypeNotFound, $"Type '{typeName}' is not an entity type that can be created");
            return;
        }

        if (string.IsNullOrEmpty(entityName))
        {
            ModelState.AddModelError(PublicConfigurationApiErrorCode.EntityNameMissing, "Name is mandatory");
            return;
        }

        // No parent means a root entity, so the parent and child-type rules are skipped.
        if (!parentId.HasValue)
        {
            return;
        }

        EntityResult? parentEntityResult =
            entityRepository.GetEntities(new EntityQuery { EntityId = parentId.Value }, false).FirstOrDefault();

        if (parentEntityResult == null)
        {
            ModelState.AddModelError(PublicConfigurationApiErrorCode.ParentNotFound, $"Parent with id {parentId.Value} not found");
            return;
        }

        // The parent's own type must be known to the metadata before its allowed child types can
        // be asked for.
        if (modelMetadata.GetTypeMetadata(parentEntityResult.Entity.GetType()) == null)
        {
            ModelState.AddModelError(PublicConfigurationApiErrorCode.ParentTypeNotFound, "Parent type not found in model metadata");
            return;
        }

        IReadOnlyCollection<Type> allowedChildrenTypes =
            configurationTreeService.GetAllowedChildrenTypes(parentEntityResult.Entity.GetType());

        Type entityType = typeMetadata.ClrType;

        // Exact type equality: a subtype of an allowed child type is refused unless listed itself.
        if (allowedChildrenTypes.All(it => it != entityType))
        {
            ModelState.AddModelError(PublicConfigurationApiErrorCode.InvalidParent, $"Cannot create entity of type '{typeName}' under this parent");
        }
    }

    private void CheckDeleteEntityRequestArgs(Guid entityId)
    {
        // Guid.Empty is what model binding leaves for an absent or unparsable id, so it is
        // rejected before any lookup.
        if (entityId == Guid.Empty)
        {
            ModelState.AddModelError(PublicConfigurationApiErrorCode.InvalidEntityId, $"Invalid entity Id {entityId}");
            return;
        }

        EntityResult? res =
            entityRepository.GetEntities(new EntityQuery { EntityId = entityId }, false).FirstOrDefault();

        if (res == null)
        {
            ModelState.AddModelError(PublicConfigurationApiErrorCode.EntityNotFound, $"Entity with id {entityId} not found");
            return;
        }

        EntityDependencyResult[] dependencies =
            entityRepository.GetReferencingEntities(entityId).Dependencies.ToArray();

        if (dependencies.Length == 0)
        {
            return;
        }

        // Each entry reads "dependencyId : [id, id, ...]", joining both Entities and Others, e.g.
        // "a1 : [b2, c3]".
        foreach (string dependentEntity in dependencies.Select(dependency =>
                     $"{dependency.Id} : [{string.Join(", ", dependency.Entities.Concat(dependency.Others).Select(d => d.Id))}]"))
        {
            ModelState.AddModelError(PublicConfigurationApiErrorCode.DependentEntitiesPreventDeletion, dependentEntity);
        }
    }

    /// <summary>
    /// Tries the simple name, then the CLR full name, then the metadata full name, all
    /// case-insensitive; a later form is tried only when the earlier one matched nothing.
    /// </summary>
    private bool TryGetEntityType(string typeName, out TypeMetadataBase typeMetadata)
    {
        typeMetadata = null!;
        TypeMetadataBase[] types = modelMetadata.Types.Where(t => t.Name.Equals(typeName,
            StringComparison.OrdinalIgnoreCase)).ToArray();
        switch (types.Length)
        {
            // Ambiguity stops the search instead of falling through, so a collision on the simple
            // name is never settled by a longer form that also matches.
            case > 1:
                ModelState.AddModelError(PublicConfigurationApiErrorCode.EntityTypeNameCollision,
                    "Many types can be found with this name, so please use the full name");
                return false;
            case 0:
                types = modelMetadata.Types.Where(t => t.ClrType.FullName!.Equals(typeName,
                    StringComparison.OrdinalIgnoreCase)).ToArray();
                break;
        }

        switch (types.Length)
        {
            case > 1:
                ModelState.AddModelError(PublicConfigurationApiErrorCode.EntityTypeNameCollision,
                    "Many types can be found with this name, so please use the assembly qualified name");
                return false;
            case 0:
                types = modelMetadata.Types.Where(t => t.FullName.Equals(typeName,
                    StringComparison.OrdinalIgnoreCase)).ToArray();
                break;
        }

        // Reached with an empty array only after all three name forms failed.
        if (types.Length == 0)
        {
            ModelState.AddModelError(PublicConfigurationApiErrorCode.EntityTypeNotFound, "Entity type not found in model metadata");
            return false;
        }

        // Exactly one match at this point, since each stage rejects more than one.
        typeMetadata = types[0];

        return true;
    }
}
