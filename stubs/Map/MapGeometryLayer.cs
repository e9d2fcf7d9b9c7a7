// Stand-in for the platform: a map layer of geometries (lines).
namespace Lordetro.Em2s.Application.Web.API.Abstractions.Map;

/// <summary>
/// A layer of geometries.
/// </summary>
public class MapGeometryLayer : MapLayerBase
{
    /// <summary>
    /// The geometries of the layer.
    /// </summary>
    public List<MapGeometry> Geometries { get; } = new List<MapGeometry>();
}
