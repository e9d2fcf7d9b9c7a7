// Stand-in for the platform: the contract of a map content provider registered with the map feature.
namespace Lordetro.Em2s.Application.Web.API.Abstractions.Map;

/// <summary>
/// Computes the content of a map view for the source type it is registered for.
/// </summary>
public interface IMapContentProvider
{
    /// <summary>
    /// Computes the map content answering the query.
    /// </summary>
    Task<MapContent> GetAsync(MapContentQuery query, CancellationToken cancellationToken = default);
}
