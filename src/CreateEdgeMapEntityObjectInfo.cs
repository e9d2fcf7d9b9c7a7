/*
 * Request payload for creating an edge. Validation requires at least two line points, and both
 * neighbour id arrays default to empty.
 */
using System.ComponentModel.DataAnnotations;

namespace Lordetro.Em2s.Configuration.Services;

public class CreateEdgeMapEntityObjectInfo : CreateMapEntityObjectInfoBase
{
    public CreateEdgeMapEntityObjectInfo()
    {
        PreviousIds = [];
        NextIds = [];
    }

    [MinLength(2)]
    [Required]
    public MapCoordinate[] LineStringCoordinates { get; set; }

    public Guid[] PreviousIds { get; set; }
    public Guid[] NextIds { get; set; }
}
