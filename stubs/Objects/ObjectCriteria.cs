// Stand-in for the platform: search criteria a configuration repository reads to select objects.
namespace FendaVia.Em2s;

/// <summary>
/// Criteria a configuration repository applies when it looks up objects. Empty lists leave that
/// dimension unfiltered.
/// </summary>
public class ObjectCriteria
{
    /// <summary>
    /// Gets the CLR types searched; an object matches if it is an instance of one of them.
    /// </summary>
    public List<Type> Types { get; } = new();

    /// <summary>
    /// Gets the identifiers searched.
    /// </summary>
    public List<Guid> ObjectIds { get; } = new();

    /// <summary>
    /// Gets or sets the id an object must reference (through any entity reference) to match.
    /// </summary>
    public Guid? ReferenceId { get; set; }

    /// <summary>
    /// Gets a value indicating whether the parent filter applies (set by <see cref="WithParent"/>).
    /// </summary>
    public bool FilterByParent { get; private set; }

    /// <summary>
    /// Gets the parent id searched when <see cref="FilterByParent"/> is set; null means top-level objects.
    /// </summary>
    public Guid? ParentId { get; private set; }

    /// <summary>
    /// Gets the property criteria, all of which must hold.
    /// </summary>
    public List<ObjectPropertyCriteria> Properties { get; } = new();

    /// <summary>
    /// Gets or sets a value indicating whether mapping entities (attached entity mappings) are left out
    /// (unless every searched type is a mapping type).
    /// </summary>
    public bool IgnoreMappingEntities { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether only conflicted objects are searched.
    /// </summary>
    public bool Conflicted { get; set; }

    /// <summary>
    /// Gets or sets the automatic-configuration origin searched; null leaves it unfiltered.
    /// </summary>
    public bool? FromAutoConfiguration { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether references get the referenced entity's description.
    /// </summary>
    public bool IncludeEntityReferencesDescription { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether references get the referenced entity's mnemonic.
    /// </summary>
    public bool IncludeEntityReferencesMnemonic { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether references get the referenced entity's name.
    /// </summary>
    public bool IncludeEntityReferencesName { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether references get the referenced entity's owner path.
    /// </summary>
    public bool IncludeEntityReferencesOwnerPath { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether references get the referenced entity's parent name.
    /// </summary>
    public bool IncludeEntityReferencesParentName { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether references get additional information.
    /// </summary>
    public bool IncludeEntityReferenceAdditionalInformation { get; set; }

    /// <summary>
    /// Restricts the search to the children of the given parent (null: top-level objects).
    /// </summary>
    public ObjectCriteria WithParent(Guid? parentId)
    {
        this.FilterByParent = true;
        this.ParentId = parentId;
        return this;
    }
}
