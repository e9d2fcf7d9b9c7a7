// Stand-in for the platform: the context of a map content request.
namespace Lordetro.Em2s.Application.Web.API.Abstractions.Map.Contracts;

/// <summary>
/// The context of a map content request (the module only checks that a query carries one).
/// </summary>
public class MapContentQueryContext
{
}
