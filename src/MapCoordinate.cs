namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Constructor order is longitude first, latitude second; swapping arguments silently misplaces
/// points.
/// </summary>
public class MapCoordinate(double longitude, double latitude)
{
    public double Latitude { get; init; } = latitude;
    public double Longitude { get; init; } = longitude;
}
