// Stand-in for the platform: an entity of the configuration (named, parented).
namespace FendaVia.Em2s;

/// <summary>
/// An entity of the configuration.
/// </summary>
public interface IEntityBase : IObjectBase, IAttachableEntity
{
    /// <summary>Gets or sets the name.</summary>
    string Name { get; set; }

    /// <summary>Gets or sets the description.</summary>
    string? Description { get; set; }

    /// <summary>Gets or sets the mnemonic (short code).</summary>
    string? Mnemonic { get; set; }

    /// <summary>Gets or sets the parent identifier; null for a top-level entity.</summary>
    Guid? ParentId { get; set; }

    /// <summary>Gets or sets the parent instance when it is loaded.</summary>
    IEntityBase? Parent { get; set; }

    /// <summary>Gets or sets the configuration version the entity was read from.</summary>
    int? VersionId { get; set; }

    /// <summary>Gets the settings other modules attach to the entity (key, value).</summary>
    Dictionary<string, string> AttachedSettings { get; }

    /// <summary>
    /// Copies every data member value except the identifier from another entity.
    /// </summary>
    void ApplyDataMemberValues(IEntityBase source);
}
