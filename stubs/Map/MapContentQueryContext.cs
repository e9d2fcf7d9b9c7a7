// Stand-in for the platform: the context of a map content request.
namespace Lordetro.Em2s.Application.Web.API.Abstractions.Map.Contracts;

/// <summary>
/// Who asks for the map content and when.
/// </summary>
public class MapContentQueryContext
{
    /// <summary>
    /// The name of the user asking, when known.
    /// </summary>
    public string? UserName { get; set; }

    /// <summary>
    /// When the request was made.
    /// </summary>
    public DateTimeOffset RequestedAt { get; set; } = DateTimeOffset.UtcNow;
}
