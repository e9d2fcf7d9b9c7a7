// Stand-in for the platform: reports what, outside the configuration, depends on an entity.
using Lordetro.Em2s.Configuration.Common;

namespace FendaVia.Em2s.Configuration;

/// <summary>
/// Provides dependencies of an entity that configuration references do not show (e.g. runtime ones).
/// </summary>
public interface IEntityDependenciesProvider
{
    /// <summary>
    /// Gets the elements depending on the entity.
    /// </summary>
    Task<IEnumerable<EntityDependencyAdditionalResult>> GetDependenciesAsync(EntityBase entity);
}
