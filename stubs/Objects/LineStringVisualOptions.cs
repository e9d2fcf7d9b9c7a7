// Stand-in for the platform: how an edge entity's line is drawn on a map.
using System.Runtime.Serialization;

namespace FendaVia.Em2s;

/// <summary>
/// Drawing options of a line string held by an entity; null members take the map's defaults.
/// </summary>
[DataContract(Name = "LineStringVisualOptions", Namespace = "http://schemas.fendavia.com/em2s/1.0.0")]
public class LineStringVisualOptions
{
    /// <summary>
    /// Gets or sets the colour (CSS notation, e.g. "#3366ff").
    /// </summary>
    [DataMember]
    public string? Color { get; set; }

    /// <summary>
    /// Gets or sets the opacity, from 0 to 1.
    /// </summary>
    [DataMember]
    public double? Opacity { get; set; }

    /// <summary>
    /// Gets or sets the line width in pixels.
    /// </summary>
    [DataMember]
    public double? LineWidth { get; set; }

    /// <summary>
    /// Gets or sets the dash style.
    /// </summary>
    [DataMember]
    public LineStyle? LineStyle { get; set; }
}
