// Stand-in for the platform: the base of a point marker on a map.
namespace Lordetro.Em2s.Application.Web.API.Abstractions.Map;

/// <summary>
/// A point marker on a map.
/// </summary>
public abstract class MapMarkerBase
{
    /// <summary>
    /// The id of the object the marker stands for (empty for virtual markers).
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// The marker name.
    /// </summary>
    public string? Name { get; set; }

    /// <summary>
    /// Where the marker stands.
    /// </summary>
    public GeoLocation? Location { get; set; }

    /// <summary>
    /// The kind of marker (the id of its layer or a fixed kind name).
    /// </summary>
    public string? MarkerType { get; set; }

    /// <summary>
    /// The marker colour (CSS colour), or null for the default one.
    /// </summary>
    public string? Color { get; set; }
}
