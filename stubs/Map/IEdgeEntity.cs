// Stand-in for the platform: an entity drawn as a line on the map, linking entities it comes from and goes to.
using FendaVia.Em2s.Core.Connectors;
using NetTopologySuite.Geometries;

namespace FendaVia.Em2s;

/// <summary>
/// A linear entity (a pipe, a cable...): a line string (X = longitude, Y = latitude) from the entities it
/// comes from to the entities it feeds.
/// </summary>
public interface IEdgeEntity : IEntityBase
{
    /// <summary>
    /// The drawn line, or null when not drawn yet.
    /// </summary>
    LineString? LineString { get; set; }

    /// <summary>
    /// How the line is drawn, or null for the map's defaults.
    /// </summary>
    LineStringVisualOptions? LineStringVisualOptions { get; }

    /// <summary>
    /// The entities the edge comes from (edges or localizable entities).
    /// </summary>
    ConnectedEntityCollection<EntityBase> PreviousEntities { get; }

    /// <summary>
    /// The entities the edge feeds (edges or localizable entities).
    /// </summary>
    ConnectedEntityCollection<EntityBase> NextEntities { get; }
}
