// Stand-in for the platform: the content of a map view, as returned by a map content provider.
namespace Lordetro.Em2s.Application.Web.API.Abstractions.Map;

/// <summary>
/// The layers a map view shows, in drawing order.
/// </summary>
public class MapContent
{
    /// <summary>
    /// The layers (marker layers, geometry layers), in drawing order.
    /// </summary>
    public List<MapLayerBase> Layers { get; } = new List<MapLayerBase>();
}
