// Stand-in for the platform: the base of the map content sources a provider is registered for.
namespace Lordetro.Em2s.Application.Web.API.Abstractions.Map;

/// <summary>
/// Base of every map content source; the map feature dispatches a query to the provider registered for the source's runtime type.
/// </summary>
public abstract class MapContentSourceBase
{
}
