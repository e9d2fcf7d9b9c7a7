namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// A map entity placed at a single coordinate.
/// </summary>
public class LocalizableMapEntity : MapViewObject
{
    /// <summary>
    /// Location
    /// </summary>
    public MapCoordinate Location { get; set; }
}
