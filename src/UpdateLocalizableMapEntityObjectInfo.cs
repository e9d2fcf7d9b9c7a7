using System.ComponentModel.DataAnnotations;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Update Info about localizable entity
/// </summary>
public class UpdateLocalizableMapEntityObjectInfo
{
    /// <summary>
    /// Entity location value
    /// </summary>
    [Required]
    public MapCoordinate? Location { get; set; }
}
