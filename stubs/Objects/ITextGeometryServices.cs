// Stand-in for the platform: reads and writes geometries as text (WKT).
using NetTopologySuite.Geometries;

namespace FendaVia.Em2s.Geography;

/// <summary>
/// Converts geometries to and from their well-known text.
/// </summary>
public interface ITextGeometryServices
{
    /// <summary>
    /// Writes a geometry as well-known text.
    /// </summary>
    string ToText(Geometry geometry);

    /// <summary>
    /// Reads a geometry from well-known text; throws <see cref="FormatException"/> on invalid text.
    /// </summary>
    Geometry FromText(string text);
}
