// Stand-in for the platform: the base of a map layer.
namespace Lordetro.Em2s.Application.Web.API.Abstractions.Map;

/// <summary>
/// A named layer of a map view.
/// </summary>
public abstract class MapLayerBase
{
    /// <summary>
    /// The layer id (used by layer filters).
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// The display name of the layer.
    /// </summary>
    public string Name { get; set; }
}
