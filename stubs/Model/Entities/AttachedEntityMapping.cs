// Stand-in for the platform: links an entity attached to an owner entity (a mapping entity).
using System.Runtime.Serialization;
using FendaVia.Em2s.Entities;

namespace FendaVia.Em2s;

/// <summary>
/// Mapping entity: says that an entity is attached to an owner entity (not a child of it).
/// </summary>
[TechnicalEntity]
[DataContract(Name = "AttachedEntityMapping", Namespace = "http://schemas.fendavia.com/em2s/1.0.0")]
public class AttachedEntityMapping : EntityBase
{
    /// <summary>
    /// Gets or sets the owner entity reference.
    /// </summary>
    [DataMember]
    [ConfigurationPersistable]
    public EntityReference<EntityBase> OwnerEntityReference { get; set; } = new();

    /// <summary>
    /// Gets or sets the attached entity reference.
    /// </summary>
    [DataMember]
    [ConfigurationPersistable]
    public EntityReference<EntityBase> AttachedEntityReference { get; set; } = new();

    /// <summary>
    /// Gets the attached entity identifier.
    /// </summary>
    public Guid? AttachedEntityId => this.AttachedEntityReference?.Id;
}
