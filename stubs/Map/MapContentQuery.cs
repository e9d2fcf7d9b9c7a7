// Stand-in for the platform: the request a map view sends to its content provider.
using Lordetro.Em2s.Application.Web.API.Abstractions.Map.Contracts;

namespace Lordetro.Em2s.Application.Web.API.Abstractions.Map;

/// <summary>
/// A request for the content of a map view: the source that picks the provider, the request context and an optional layer filter.
/// </summary>
public class MapContentQuery
{
    /// <summary>
    /// The request context.
    /// </summary>
    public MapContentQueryContext Context { get; set; } = new MapContentQueryContext();

    /// <summary>
    /// The content source; its runtime type selects the registered provider.
    /// </summary>
    public MapContentSourceBase Source { get; set; }

    /// <summary>
    /// The optional filter on the layers to return; null returns every layer.
    /// </summary>
    public MapContentFilter? Filter { get; set; }
}
