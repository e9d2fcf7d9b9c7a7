/*
 * Point-entity creation request that also names the required edge to insert the entity into.
 */
using System.ComponentModel.DataAnnotations;

namespace Lordetro.Em2s.Configuration.Services;

public class InjectLocalizableMapEntityIntoEdgeObjectInfo : CreateLocalizableMapEntityObjectInfo
{
    [Required]
    public Guid EdgeId { get; set; }
}
