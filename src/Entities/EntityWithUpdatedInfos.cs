/*
 * Pairs an entity with the array of property changes recorded against it.
 */
using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Services.Entities;

internal record EntityWithUpdatedInfos(IEntityBase Entity, EntityPropertyChange[] Changes);
