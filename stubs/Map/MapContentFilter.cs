// Stand-in for the platform: the layer filter a map view sends with its content request.
namespace Lordetro.Em2s.Application.Web.API.Abstractions.Map.Contracts;

/// <summary>
/// Restricts the returned content to some layers.
/// </summary>
public class MapContentFilter
{
    /// <summary>
    /// The ids of the layers to return; null or empty returns every layer.
    /// </summary>
    public IReadOnlyCollection<string>? LayerIds { get; set; }
}
