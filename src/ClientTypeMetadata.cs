using FendaVia.Em2s.Metadata;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Metadata for a type.
/// </summary>
public sealed class ClientTypeMetadata : ClientTypeMetadataBase
{
    /// <summary>
    /// Adds the display and configurator visibility flags that only concrete object types carry.
    /// </summary>
    internal ClientTypeMetadata(TypeMetadata typeMetadata, IModelMetadata modelMetadata)
        : base(typeMetadata, modelMetadata)
    {
        ArgumentValidation.IsNotNull(typeMetadata, nameof(typeMetadata));
        this.DisplayName = typeMetadata.DisplayName.Value;
        this.IsEntity = typeMetadata.IsEntity;
        this.IsHiddenInConfiguratorForm = typeMetadata.IsHiddenInConfiguratorForm;
        this.IsHiddenInConfiguratorHierarchyTypeSelector = typeMetadata.IsHiddenInConfiguratorHierarchyTypeSelector;
    }

    /// <summary>
    /// Gets the Display name of this type.
    /// </summary>
    public string DisplayName { get; set; }

    /// <summary>
    /// Gets if this type is an entity.
    /// </summary>
    public bool IsEntity { get; set; }

    /// <summary>
    /// Gets if this type should be hidden in the configuration form.
    /// </summary>
    public bool IsHiddenInConfiguratorForm { get; set; }

    /// <summary>
    /// Gets if this type should be hidden in the configuration hierarchy type selector.
    /// </summary>
    public bool IsHiddenInConfiguratorHierarchyTypeSelector { get; set; }
}
