// Stand-in for the platform: the dash styles a line is drawn with (entity line options and map views share it).
namespace FendaVia.Em2s;

/// <summary>
/// The dash style of a drawn line.
/// </summary>
public enum LineStyle
{
    /// <summary>A continuous line.</summary>
    Solid,

    /// <summary>A dashed line.</summary>
    Dashed,

    /// <summary>A dotted line.</summary>
    Dotted,

    /// <summary>Alternating dots and dashes.</summary>
    MorseDotted,
}
