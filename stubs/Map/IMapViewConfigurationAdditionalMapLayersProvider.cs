// Stand-in for the platform: extra layers added to the configuration map view.
namespace Lordetro.Em2s.Application.Web.API.Abstractions.Map;

/// <summary>
/// Adds layers to the configuration map view; every registered provider is asked in registration order.
/// </summary>
public interface IMapViewConfigurationAdditionalMapLayersProvider
{
    /// <summary>
    /// Returns the extra layers for the query.
    /// </summary>
    IEnumerable<MapLayerBase> Get(MapContentQuery query, CancellationToken cancellationToken = default);
}
