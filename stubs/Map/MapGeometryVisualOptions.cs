// Stand-in for the platform: the base of the drawing options of a map geometry.
namespace Lordetro.Em2s.Application.Web.API.Abstractions.Map;

/// <summary>
/// How a geometry is drawn.
/// </summary>
public abstract class MapGeometryVisualOptions
{
    /// <summary>
    /// The stroke colour (CSS colour), or null for the default one.
    /// </summary>
    public string? Color { get; set; }

    /// <summary>
    /// The opacity between 0 and 1, or null for the default one.
    /// </summary>
    public double? Opacity { get; set; }
}
