// Stand-in for the platform: a map marker that stands for a configuration entity.
namespace Lordetro.Em2s.Application.Web.API.Abstractions.Map;

/// <summary>
/// A marker standing for an entity, drawn with the entity type's icon.
/// </summary>
public class EntityMapMarker : MapMarkerBase
{
    /// <summary>
    /// The CSS class of the entity type's icon.
    /// </summary>
    public string? IconCssClass { get; set; }
}
