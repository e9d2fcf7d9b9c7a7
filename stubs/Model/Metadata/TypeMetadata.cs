// Stand-in for the platform: metadata of a model class.
using System.Reflection;
using FendaVia.Em2s.Entities;

namespace FendaVia.Em2s.Metadata;

/// <summary>
/// Metadata of a class of the model (abstract or not).
/// </summary>
public class TypeMetadata : TypeMetadataBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="TypeMetadata"/> class.
    /// </summary>
    public TypeMetadata(Type clrType, Func<Type, TypeMetadataBase> typeResolver)
        : base(clrType, typeResolver)
    {
        var technical = clrType.GetCustomAttribute<TechnicalEntityAttribute>(true) is not null;
        this.IsHiddenInConfiguratorForm = technical;
        this.IsHiddenInConfiguratorHierarchyTypeSelector = technical || clrType.IsAbstract;
        if (this.IsEntity)
        {
            this.AddTag("IsEntity");
        }

        if (technical)
        {
            this.AddTag("IsTechnical");
        }
    }

    /// <summary>
    /// Gets the metadata of the base class when it is in the model.
    /// </summary>
    public TypeMetadata? BaseType { get; internal set; }

    /// <summary>
    /// Gets a value indicating whether the type is an entity.
    /// </summary>
    public bool IsEntity => typeof(IEntityBase).IsAssignableFrom(this.ClrType);

    /// <summary>
    /// Gets or sets a value indicating whether the configurator form hides this type.
    /// </summary>
    public bool IsHiddenInConfiguratorForm { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the hierarchy type selector hides this type.
    /// </summary>
    public bool IsHiddenInConfiguratorHierarchyTypeSelector { get; set; }

    /// <summary>
    /// Gets every model class that derives from this one, at any depth.
    /// </summary>
    public new IEnumerable<TypeMetadata> GetAllDerivedTypes() => base.GetAllDerivedTypes().OfType<TypeMetadata>();

    /// <summary>
    /// Gets the base classes in the model, nearest first.
    /// </summary>
    public IEnumerable<TypeMetadata> GetAllBaseTypes()
    {
        for (var current = this.BaseType; current is not null; current = current.BaseType)
        {
            yield return current;
        }
    }
}
