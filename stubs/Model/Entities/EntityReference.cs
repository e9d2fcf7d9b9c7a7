// Stand-in for the platform: the base of the entity references.
using System.Runtime.Serialization;

namespace FendaVia.Em2s;

/// <summary>
/// Base of the entity references; the id follows the instance when one is set.
/// </summary>
[DataContract(Name = "EntityReference", Namespace = "http://schemas.fendavia.com/em2s/1.0.0")]
public abstract class EntityReference : IEntityReference
{
    private Guid? id;
    private IEntityBase? instance;

    /// <summary>
    /// Gets or sets the referenced entity identifier; setting another id than the instance's drops the instance.
    /// </summary>
    [DataMember(Order = 0)]
    public Guid? Id
    {
        get => this.instance?.Id ?? this.id;
        set
        {
            this.id = value;
            if (this.instance is not null && this.instance.Id != value)
            {
                this.instance = null;
            }
        }
    }

    /// <summary>Gets or sets a value indicating whether the instance is embedded in the owner.</summary>
    [DataMember(Order = 1)]
    public bool IsEmbedded { get; set; }

    /// <summary>Gets or sets the identifier of the entity owning an embedded instance.</summary>
    [DataMember(Order = 2, EmitDefaultValue = false)]
    public Guid? OwnerId { get; set; }

    /// <summary>Gets or sets the referenced entity name.</summary>
    [DataMember(Order = 3, EmitDefaultValue = false)]
    public string? Name { get; set; }

    /// <summary>Gets or sets the referenced entity description.</summary>
    [DataMember(Order = 4, EmitDefaultValue = false)]
    public string? Description { get; set; }

    /// <summary>Gets or sets the referenced entity mnemonic.</summary>
    [DataMember(Order = 5, EmitDefaultValue = false)]
    public string? Mnemonic { get; set; }

    /// <summary>Gets or sets the path of the referenced entity's owners.</summary>
    [DataMember(Order = 6, EmitDefaultValue = false)]
    public string? OwnerPath { get; set; }

    /// <summary>Gets or sets the referenced entity's parent name.</summary>
    [DataMember(Order = 7, EmitDefaultValue = false)]
    public string? ParentName { get; set; }

    /// <summary>Gets or sets additional information about the referenced entity.</summary>
    [DataMember(Order = 8, EmitDefaultValue = false)]
    public Dictionary<string, string>? AdditionalInformation { get; set; }

    /// <summary>
    /// Gets or sets the referenced instance; setting it sets the id to the instance's id.
    /// </summary>
    public IEntityBase? Instance
    {
        get => this.instance;
        set
        {
            if (value is not null && !this.Type.IsInstanceOfType(value))
            {
                throw new ArgumentException($"{value.GetType().FullName} is not a {this.Type.FullName}.", nameof(value));
            }

            this.instance = value;
            this.id = value?.Id;
        }
    }

    /// <summary>Gets the declared type of the referenced entity.</summary>
    public abstract Type Type { get; }

    /// <inheritdoc />
    public override string ToString() => $"{this.Type.Name}:{this.Id}";
}
