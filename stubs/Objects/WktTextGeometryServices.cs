// Stand-in for the platform: WKT reading and writing through NetTopologySuite.
using NetTopologySuite;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;

namespace FendaVia.Em2s.Geography;

/// <summary>
/// <see cref="ITextGeometryServices"/> over NetTopologySuite's WKT reader and writer (SRID 4326).
/// </summary>
public sealed class WktTextGeometryServices : ITextGeometryServices
{
    private readonly WKTReader reader = new(new NtsGeometryServices(PrecisionModel.Floating.Value, 4326));

    /// <inheritdoc />
    public string ToText(Geometry geometry)
    {
        ArgumentNullException.ThrowIfNull(geometry);
        return new WKTWriter().Write(geometry);
    }

    /// <inheritdoc />
    public Geometry FromText(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            throw new FormatException("A geometry text cannot be empty.");
        }

        try
        {
            lock (this.reader)
            {
                return this.reader.Read(text);
            }
        }
        catch (ParseException ex)
        {
            throw new FormatException($"Invalid geometry text '{text}': {ex.Message}", ex);
        }
    }
}
