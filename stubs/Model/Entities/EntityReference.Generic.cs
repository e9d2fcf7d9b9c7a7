// Stand-in for the platform: a typed entity reference.
using System.Runtime.Serialization;
using Lordetro.Em2s.Application.Configuration.Abstractions.Interfaces;

namespace FendaVia.Em2s;

/// <summary>
/// A reference to an entity of type <typeparamref name="T"/>.
/// </summary>
/// <typeparam name="T">The referenced entity type.</typeparam>
[DataContract(Name = "EntityReferenceOf{0}", Namespace = "http://schemas.fendavia.com/em2s/1.0.0")]
public class EntityReference<T> : EntityReference
    where T : class, IEntityBase
{
    /// <summary>
    /// Gets or sets the referenced instance.
    /// </summary>
    [DataMember(Name = "Instance", Order = 9, EmitDefaultValue = false)]
    public new T? Instance
    {
        get => (T?)base.Instance;
        set => base.Instance = value;
    }

    /// <inheritdoc />
    public override Type Type => typeof(T);

    /// <summary>
    /// Tells Newtonsoft.Json to write the instance only for an embedded reference, when the
    /// global settings ask for embedded entities.
    /// </summary>
    public bool ShouldSerializeInstance()
        => this.IsEmbedded && Em2sSection.Current.GlobalEntitiesSettings.SerializeEmbeddedEntities;
}
