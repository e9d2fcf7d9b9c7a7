// Stand-in for the platform: a latitude/longitude pair as sent to map views.
using FendaVia.Em2s;

namespace Lordetro.Em2s.Application.Web.API.Abstractions.Map;

/// <summary>
/// A geographic position (WGS 84 degrees) of a map marker.
/// </summary>
public class GeoLocation
{
    /// <summary>
    /// Creates a position from a latitude and a longitude (either may be unknown).
    /// </summary>
    public GeoLocation(double? latitude, double? longitude)
    {
        this.Latitude = latitude;
        this.Longitude = longitude;
    }

    /// <summary>
    /// Creates a position from an entity location.
    /// </summary>
    public GeoLocation(Location location)
        : this(location?.Latitude, location?.Longitude)
    {
    }

    /// <summary>
    /// The latitude in degrees.
    /// </summary>
    public double? Latitude { get; }

    /// <summary>
    /// The longitude in degrees.
    /// </summary>
    public double? Longitude { get; }
}
