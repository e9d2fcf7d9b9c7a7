// Stand-in for the platform: the drawing options of a line on a map.
using FendaVia.Em2s;

namespace Lordetro.Em2s.Application.Web.API.Abstractions.Map;

/// <summary>
/// How a line is drawn: colour and opacity (base), width and style.
/// </summary>
public class MapLinearGeometryVisualOptions : MapGeometryVisualOptions
{
    /// <summary>
    /// The line width in pixels, or null for the default one.
    /// </summary>
    public double? LineWidth { get; set; }

    /// <summary>
    /// The line style, or null for a solid line.
    /// </summary>
    public LineStyle? LineStyle { get; set; }
}
