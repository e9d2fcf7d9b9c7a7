// Stand-in for the platform: a reference from an entity to another one (by id, or embedded).
namespace FendaVia.Em2s;

/// <summary>
/// A reference to an entity: its id, the loaded or embedded instance and the information the
/// repository fills in (name, description, ...).
/// </summary>
public interface IEntityReference
{
    /// <summary>Gets or sets the referenced entity identifier.</summary>
    Guid? Id { get; set; }

    /// <summary>Gets or sets the referenced instance (embedded, or loaded).</summary>
    IEntityBase? Instance { get; set; }

    /// <summary>Gets or sets a value indicating whether the instance is embedded in the owner.</summary>
    bool IsEmbedded { get; set; }

    /// <summary>Gets or sets the identifier of the entity owning an embedded instance.</summary>
    Guid? OwnerId { get; set; }

    /// <summary>Gets the declared type of the referenced entity.</summary>
    Type Type { get; }
}
