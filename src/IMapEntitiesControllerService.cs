/*
 * Map entity contract covering two kinds, localizable entities and edge entities, each with type
 * listing, creation and update, plus splitting an edge.
 */
using System;
using System.Collections.Generic;
using Lordetro.Em2s.Configuration.Common;

namespace Lordetro.Em2s.Configuration.Services
{
  public interface IMapEntitiesControllerService
  {
    IEnumerable<LocalizableMapEntityType> GetAvailableLocalizableMapEntityTypes();

    IEnumerable<EdgeMapEntityType> GetAvailableEdgeMapEntityTypes();

    LocalizableMapEntity CreateLocalizableMapEntity(CreateLocalizableMapEntityObjectInfo createLocalizableMapEntityObjectInfo);

    /// <summary>
    /// Unlike localizable creation, edge creation returns a sequence of MapViewObject rather than a
    /// single entity.
    /// </summary>
    IEnumerable<MapViewObject> CreateEdgeMapEntity(CreateEdgeMapEntityObjectInfo createEdgeMapEntityObjectInfo);

    LocalizableMapEntity UpdateLocalizableMapEntity(Guid id, UpdateLocalizableMapEntityObjectInfo updateLocalizableEntityObjectInfo);

    void UpdateEdgeMapEntity(Guid id, UpdateEdgeMapEntityObjectInfo updateEdgeEntityObjectInfo);

    /// <summary>
    /// Takes the localizable entity and the id of the edge to split.
    /// </summary>
    EdgeMapEntitySplit SplitEdgeMapEntity(LocalizableMapEntity localizableEntity, Guid edgeId);
  }
}
