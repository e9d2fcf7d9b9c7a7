/*
 * Entity repository contract with the same operations as IEntitiesControllerService, but returning
 * typed EntityResult arrays and EntityDifferential collections instead of JSON strings, plus
 * repository creation and criteria-based loading.
 */
using System;
using System.Collections.Generic;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using Lordetro.Em2s.Configuration.Common;

namespace Lordetro.Em2s.Configuration.Services
{
  public interface IEntityRepository
  {
    IConfigurationRepository CreateConfigurationRepository(int? versionId = null);

    object CreateObject(CreateObjectInfo info);

    void DeleteEntities(Guid[] ids);

    EntityResult[] GetEntities(EntityQuery query, bool includevalidationresults = false);

    /// <summary>
    /// Takes EntityCriteria rather than an EntityQuery and returns EntityBase objects instead of
    /// EntityResult.
    /// </summary>
    EntityBase[] GetEntitiesFromRepository(EntityCriteria criteria);

    void MoveEntities(Guid? parentId, Guid[] ids);

    EntityResult[] SaveEntities(FendaVia.Em2s.IEntityBase[] entities, bool validateEntities = true);

    ICollection<EntityDifferential> GetCurrentUserConflicts();

    void DuplicateEntityTree(DuplicationQuery query);

    EntityDependenciesResult GetReferencingEntities(Guid referenceId);
  }
}
