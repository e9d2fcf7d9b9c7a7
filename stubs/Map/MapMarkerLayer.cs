// Stand-in for the platform: a map layer of point markers.
namespace Lordetro.Em2s.Application.Web.API.Abstractions.Map;

/// <summary>
/// A layer of point markers.
/// </summary>
public class MapMarkerLayer : MapLayerBase
{
    /// <summary>
    /// The markers of the layer.
    /// </summary>
    public List<MapMarkerBase> Markers { get; } = new List<MapMarkerBase>();
}
