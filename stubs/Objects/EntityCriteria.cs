// Stand-in for the platform: entity search criteria expressed with data contract names.
namespace FendaVia.Em2s;

/// <summary>
/// Criteria of an entity search as the API layer expresses it (types by data contract full name,
/// properties by data member name). Null or empty members leave that dimension unfiltered.
/// </summary>
public class EntityCriteria
{
    /// <summary>
    /// Gets or sets the configuration version searched; null means the current version.
    /// </summary>
    public int? VersionId { get; set; }

    /// <summary>
    /// Gets or sets the entity id searched.
    /// </summary>
    public Guid? EntityId { get; set; }

    /// <summary>
    /// Gets or sets the id the entities must reference.
    /// </summary>
    public Guid? ReferenceId { get; set; }

    /// <summary>
    /// Gets the data contract full names of the searched types (CLR types may be added directly).
    /// </summary>
    public EntityCriteriaTypeCollection Types { get; } = new();

    /// <summary>
    /// Gets or sets the parent condition.
    /// </summary>
    public EntityParentCriteria? ParentCriteria { get; set; }

    /// <summary>
    /// Gets the data member conditions, all of which must hold.
    /// </summary>
    public List<EntityPropertyCriteria> Properties { get; } = new();

    /// <summary>
    /// Gets or sets a value indicating whether references are filled with name, description,
    /// mnemonic, owner path and parent name.
    /// </summary>
    public bool IncludeEntityReferencesInformation { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether references are filled with additional information.
    /// </summary>
    public bool IncludeEntityReferencesAdditionalInformation { get; set; }
}
