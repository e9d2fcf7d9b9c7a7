/*
 * Request payload for creating a point entity, with a required location.
 */
using System.ComponentModel.DataAnnotations;

namespace Lordetro.Em2s.Configuration.Services;

public class CreateLocalizableMapEntityObjectInfo : CreateMapEntityObjectInfoBase
{
    [Required]
    public MapCoordinate Location { get; set; }
}
