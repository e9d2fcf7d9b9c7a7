// Stand-in for the platform: an entity placed at one point on the map.
using Lordetro.Em2s;

namespace FendaVia.Em2s;

/// <summary>
/// An entity with a geographic position; shown as a marker on map views.
/// </summary>
public interface ILocalizableEntity : IEntityBase
{
    /// <summary>
    /// The position, or null when the entity is not placed.
    /// </summary>
    Location? Location { get; set; }
}
