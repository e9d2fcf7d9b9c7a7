/*
 * Entity operations whose reads, saves, validations and conflict queries exchange JSON strings,
 * while deletes, moves and duplication take ids or query objects.
 */
using System;
using Lordetro.Em2s.Configuration.Common;

namespace Lordetro.Em2s.Configuration.Services
{
  public interface IEntitiesControllerService
  {
    string CreateObject(CreateObjectInfo info);

    void DeleteEntities(Guid[] ids);

    string GetEntities(EntityQuery query, Boolean includevalidationresults = false);

    void MoveEntities(Guid? parentId, Guid[] ids);

    /// <summary>
    /// Defaults are fromWorkspace false and validateEntities true, so callers that omit them get
    /// validation.
    /// </summary>
    string SaveEntities(string jsonBody, Boolean fromWorkspace = false, Boolean validateEntities = true);

    string ValidateEntities(string jsonBody);

    string GetCurrentUserConflicts();

    void DuplicateEntityTree(DuplicationQuery query);

    EntityDependenciesResult GetReferencingEntities(Guid referenceId);
  }
}
