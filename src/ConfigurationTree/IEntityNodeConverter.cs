/*
 * Contract for converting an entity into an EntityNodeBuilder, given a read-only flag.
 */
using FendaVia.Em2s;
using Lordetro.Em2s.Configuration.Common;

namespace Lordetro.Em2s.Configuration.Services.ConfigurationTree
{
  public interface IEntityNodeConverter
  {
    EntityNodeBuilder ToEntityNode(IEntityBase entity, bool isReadOnly);
  }
}
