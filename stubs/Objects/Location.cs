// Stand-in for the platform: the geographic position of a localizable entity.
using System.Runtime.Serialization;

namespace Lordetro.Em2s;

/// <summary>
/// A geographic position in WGS 84 degrees, latitude first.
/// </summary>
[DataContract(Name = "Location", Namespace = "http://schemas.fendavia.com/em2s/1.0.0")]
public sealed class Location
{
    /// <summary>
    /// Initializes a new instance of the <see cref="Location"/> class at (0, 0).
    /// </summary>
    public Location()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Location"/> class.
    /// </summary>
    [Newtonsoft.Json.JsonConstructor]
    public Location(double latitude, double longitude)
    {
        if (latitude is < -90 or > 90)
        {
            throw new ArgumentOutOfRangeException(nameof(latitude), latitude, "A latitude lies between -90 and 90 degrees.");
        }

        if (longitude is < -180 or > 180)
        {
            throw new ArgumentOutOfRangeException(nameof(longitude), longitude, "A longitude lies between -180 and 180 degrees.");
        }

        this.Latitude = latitude;
        this.Longitude = longitude;
    }

    /// <summary>
    /// Gets or sets the latitude in degrees.
    /// </summary>
    [DataMember]
    public double Latitude { get; set; }

    /// <summary>
    /// Gets or sets the longitude in degrees.
    /// </summary>
    [DataMember]
    public double Longitude { get; set; }

    /// <inheritdoc />
    public override string ToString() => FormattableString.Invariant($"{this.Latitude}, {this.Longitude}");
}
