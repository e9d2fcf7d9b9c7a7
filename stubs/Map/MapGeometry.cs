// Stand-in for the platform: a geometry (line) drawn on a map.
using System.Text.Json.Serialization;
using NetTopologySuite.Geometries;

namespace Lordetro.Em2s.Application.Web.API.Abstractions.Map;

/// <summary>
/// A geometry of a geometry layer, with how to draw it.
/// </summary>
public class MapGeometry
{
    /// <summary>
    /// The id of the object the geometry stands for (empty for virtual geometries).
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// The geometry name.
    /// </summary>
    public string? Name { get; set; }

    /// <summary>
    /// The geometry (X = longitude, Y = latitude); sent to clients as <see cref="GeometryWkt"/>.
    /// </summary>
    [JsonIgnore]
    [Newtonsoft.Json.JsonIgnore]
    public Geometry? Geometry { get; set; }

    /// <summary>
    /// The geometry as well-known text.
    /// </summary>
    public string? GeometryWkt => this.Geometry?.AsText();

    /// <summary>
    /// How the geometry is drawn.
    /// </summary>
    public MapGeometryVisualOptions? VisualOptions { get; set; }

    /// <summary>
    /// Whether the map view may not edit the geometry.
    /// </summary>
    public bool IsReadOnly { get; set; }
}
