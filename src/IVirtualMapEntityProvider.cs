/*
 * Internal contract that maps edge entities to virtual map entities, with an optional cancellation
 * token defaulting to none.
 */
using FendaVia.Em2s;
using System.Collections.Generic;
using System.Threading;

namespace Lordetro.Em2s.Configuration.Services
{
  internal interface IVirtualMapEntityProvider
  {
    IEnumerable<VirtualMapEntityBase> CompleteEdgeEntitiesConnections(IEnumerable<IEdgeEntity> edgeEntities, CancellationToken cancellationToken = default);
  }
}
