namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Edge map entity: its line geometry plus the ids of its previous and next neighbours.
/// </summary>
public class EdgeMapEntity : MapViewObject
{
    /// <summary>
    /// PreviousIds
    /// </summary>
    public Guid[] PreviousIds { get; init; }

    /// <summary>
    /// NextIds
    /// </summary>
    public Guid[] NextIds { get; init; }

    /// <summary>
    /// LineStringCoordinates
    /// </summary>
    public MapCoordinate[] LineStringCoordinates { get; set; }
}
