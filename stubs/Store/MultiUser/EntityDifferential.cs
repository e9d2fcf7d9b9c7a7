// Stand-in for the platform: one multi-user conflict, an entity changed by the current user and by another user in the same version.
namespace FendaVia.Em2s.Configuration;

/// <summary>
/// An entity that more than one user changed in the same configuration version.
/// </summary>
public class EntityDifferential
{
    /// <summary>
    /// Gets or sets the entity identifier.
    /// </summary>
    public Guid EntityId { get; set; }

    /// <summary>
    /// Gets or sets the entity name (as last stored).
    /// </summary>
    public string EntityName { get; set; }

    /// <summary>
    /// Gets or sets the data contract full name of the entity type.
    /// </summary>
    public string DataContractFullName { get; set; }

    /// <summary>
    /// Gets or sets the user the differential is built for.
    /// </summary>
    public string UserName { get; set; }

    /// <summary>
    /// Gets or sets the entity as this user last saved it (null when the user did not change it, or deleted it).
    /// </summary>
    public IEntityBase? UserVersion { get; set; }

    /// <summary>
    /// Gets or sets the entity as it is stored now (null when it was deleted).
    /// </summary>
    public IEntityBase? CurrentVersion { get; set; }

    /// <summary>
    /// Gets or sets the other users who changed the entity.
    /// </summary>
    public string[] OtherUserNames { get; set; } = Array.Empty<string>();

    /// <summary>
    /// Gets or sets a value indicating whether one of the changes came from an automatic configuration.
    /// </summary>
    public bool FromAutoConfiguration { get; set; }

    /// <summary>
    /// Gets or sets the time of the last change.
    /// </summary>
    public DateTime LastModificationTime { get; set; }
}
