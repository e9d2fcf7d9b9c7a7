// Stand-in for the platform: the base class of every configuration entity.
using System.Collections;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Runtime.Serialization;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Metadata;
using FendaVia.Em2s.Runtime;

namespace FendaVia.Em2s;

/// <summary>
/// Base of the configuration entities: identity, name, parent, attached properties, validation
/// through DataAnnotations and data member copy.
/// </summary>
[DataContract(Name = "EntityBase", Namespace = "http://schemas.fendavia.com/em2s/1.0.0")]
public abstract class EntityBase : IEntityBase
{
    private EntityReference<EntityBase> parentReference = new();

    /// <summary>Gets or sets the identifier.</summary>
    [DataMember(Order = 0)]
    public Guid Id { get; set; }

    /// <summary>Gets or sets the name.</summary>
    [DataMember(Order = 1)]
    [ConfigurationPersistable]
    [Required]
    public string Name { get; set; }

    /// <summary>Gets or sets the description.</summary>
    [DataMember(Order = 2, EmitDefaultValue = false)]
    [ConfigurationPersistable]
    public string? Description { get; set; }

    /// <summary>Gets or sets the mnemonic.</summary>
    [DataMember(Order = 3, EmitDefaultValue = false)]
    [ConfigurationPersistable]
    public string? Mnemonic { get; set; }

    /// <summary>
    /// Gets or sets the parent reference (data member "Parent").
    /// </summary>
    [DataMember(Name = "Parent", Order = 4)]
    [ConfigurationPersistable]
    public EntityReference<EntityBase> ParentReference
    {
        get => this.parentReference;
        set => this.parentReference = value ?? new EntityReference<EntityBase>();
    }

    /// <summary>Gets or sets the parent identifier.</summary>
    public Guid? ParentId
    {
        get => this.ParentReference.Id;
        set => this.ParentReference.Id = value;
    }

    /// <summary>Gets or sets the parent instance when it is loaded.</summary>
    public EntityBase? Parent
    {
        get => this.ParentReference.Instance;
        set => this.ParentReference.Instance = value;
    }

    /// <inheritdoc />
    IEntityBase? IEntityBase.Parent
    {
        get => this.Parent;
        set => this.Parent = (EntityBase?)value;
    }

    /// <summary>Gets or sets the configuration version the entity was read from.</summary>
    [DataMember(Order = 5, EmitDefaultValue = false)]
    public int? VersionId { get; set; }

    /// <summary>Gets the attached properties.</summary>
    [DataMember(Order = 6)]
    [ConfigurationPersistable]
    public List<AttachedProperty> AttachedProperties { get; private set; } = new();

    /// <summary>Gets the settings other modules attach to the entity.</summary>
    [DataMember(Order = 7)]
    [ConfigurationPersistable]
    public Dictionary<string, string> AttachedSettings { get; private set; } = new();

    /// <summary>
    /// Gets or sets the entity owning this one when it is embedded in another entity.
    /// </summary>
    [IgnoreDataMember]
    [Newtonsoft.Json.JsonIgnore]
    public EntityBase? Owner { get; set; }

    /// <summary>
    /// Gets or sets the platform services the entity may use at run time.
    /// </summary>
    [IgnoreDataMember]
    [Newtonsoft.Json.JsonIgnore]
    public IRootServiceProvider? ServiceProvider { get; set; }

    /// <summary>
    /// Gets the outermost owner of an embedded entity (the entity itself when not embedded).
    /// </summary>
    public EntityBase GetRoot()
    {
        var current = this;
        var seen = new HashSet<EntityBase>(ReferenceEqualityComparer.Instance);
        while (current.Owner is not null && seen.Add(current))
        {
            current = current.Owner;
        }

        return current;
    }

    /// <summary>
    /// Gets the full name: the names of the owners and loaded parents, outermost first, joined by '/'.
    /// </summary>
    public string GetFullName()
    {
        var names = new List<string>();
        var seen = new HashSet<EntityBase>(ReferenceEqualityComparer.Instance);
        for (var current = this; current is not null && seen.Add(current); current = current.Owner ?? current.Parent)
        {
            names.Add(current.Name ?? current.Id.ToString());
        }

        names.Reverse();
        return string.Join("/", names);
    }

    /// <summary>
    /// Gets the attached property of the given type, if the entity carries one.
    /// </summary>
    public bool TryGetAttachedProperty(Type attachedPropertyType, out AttachedProperty? attachedProperty)
    {
        ArgumentNullException.ThrowIfNull(attachedPropertyType);
        attachedProperty = this.AttachedProperties.FirstOrDefault(p => p is not null && p.GetType() == attachedPropertyType)
            ?? this.AttachedProperties.FirstOrDefault(p => p is not null && attachedPropertyType.IsInstanceOfType(p));
        return attachedProperty is not null;
    }

    /// <summary>
    /// Copies every data member value except the identifier from another entity of a compatible type.
    /// </summary>
    public virtual void ApplyDataMemberValues(IEntityBase source)
    {
        ArgumentNullException.ThrowIfNull(source);
        if (!source.GetType().IsInstanceOfType(this) && !this.GetType().IsInstanceOfType(source))
        {
            throw new ArgumentException($"Cannot copy a {source.GetType().FullName} onto a {this.GetType().FullName}.", nameof(source));
        }

        ConfigurationHelper.CopyPropertyValues(this, source, p => p.IsDataMember());
    }

    /// <summary>
    /// Validates the entity, its embedded entities, nested data objects and attached properties
    /// through their DataAnnotations (and <see cref="IValidatableObject"/>).
    /// </summary>
    public virtual ObjectValidationResults Validate(IConfigurationApplication application)
    {
        var errors = new List<ObjectValidationError>();
        var visited = new HashSet<object>(ReferenceEqualityComparer.Instance);
        ValidateObject(this, string.Empty, errors, visited, application);
        return new ObjectValidationResults(this, errors);
    }

    /// <summary>
    /// Sets the owner of every embedded entity this one holds (called after deserialization and copies).
    /// </summary>
    public void LinkEmbeddedEntities()
    {
        foreach (var reference in ObjectHelper.GetEntityReferences(this, ConfigurationPersistableObjectVisitorContext.Instance, visitEmbedded: false))
        {
            if (reference.Reference.IsEmbedded && reference.Reference.Instance is EntityBase embedded && !ReferenceEquals(embedded, this))
            {
                embedded.Owner = this;
                reference.Reference.OwnerId = this.Id;
                embedded.LinkEmbeddedEntities();
            }
        }
    }

    /// <inheritdoc />
    public override string ToString() => this.Name ?? this.Id.ToString();

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        this.parentReference ??= new EntityReference<EntityBase>();
        this.AttachedProperties ??= new List<AttachedProperty>();
        this.AttachedSettings ??= new Dictionary<string, string>();
        this.LinkEmbeddedEntities();
    }

    private static void ValidateObject(object instance, string path, List<ObjectValidationError> errors, HashSet<object> visited, IConfigurationApplication application)
    {
        if (!visited.Add(instance))
        {
            return;
        }

        var results = new List<ValidationResult>();
        var items = new Dictionary<object, object?> { [typeof(IConfigurationApplication)] = application };
        Validator.TryValidateObject(instance, new ValidationContext(instance, null, items), results, validateAllProperties: true);
        // Non-public data members (e.g. a private reference behind a public property) are not seen
        // by Validator.TryValidateObject; their attributes are checked here.
        foreach (var property in ReflectionHelper.GetProperties(instance.GetType())
            .Where(p => p.IsDataMember() && p.GetMethod is { IsPublic: false }))
        {
            var attributes = property.GetCustomAttributes<ValidationAttribute>(true).ToArray();
            if (attributes.Length > 0)
            {
                var context = new ValidationContext(instance, null, items)
                {
                    MemberName = MetadataHelper.GetDataMemberName(property),
                    DisplayName = MetadataHelper.GetDisplayName(property).Value,
                };
                Validator.TryValidateValue(property.GetValue(instance)!, context, results, attributes);
            }
        }

        foreach (var result in results)
        {
            var members = result.MemberNames.Select(m => path + m).ToArray();
            errors.Add(new ObjectValidationError(ObjectValidationErrorType.Failure, result.ErrorMessage ?? "Invalid value.", members));
        }

        foreach (var property in ReflectionHelper.GetProperties(instance.GetType()).Where(p => p.IsDataMember() && p.GetIndexParameters().Length == 0))
        {
            if (property.PropertyType.IsValueType || property.PropertyType == typeof(string))
            {
                continue;
            }

            var value = property.GetValue(instance);
            var memberPath = path + MetadataHelper.GetDataMemberName(property) + ".";
            switch (value)
            {
                case null:
                    break;
                case IEntityReference reference:
                    if (reference.IsEmbedded && reference.Instance is not null)
                    {
                        ValidateObject(reference.Instance, memberPath, errors, visited, application);
                    }

                    break;
                case IEntityBase:
                    break;
                case IEnumerable enumerable:
                    var index = 0;
                    foreach (var item in enumerable)
                    {
                        if (item is not null && item is not IEntityReference && item is not IEntityBase && !item.GetType().IsValueType && item is not string)
                        {
                            ValidateObject(item, $"{path}{MetadataHelper.GetDataMemberName(property)}[{index}].", errors, visited, application);
                        }

                        index++;
                    }

                    break;
                default:
                    ValidateObject(value, memberPath, errors, visited, application);
                    break;
            }
        }
    }
}
