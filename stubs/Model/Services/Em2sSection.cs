// Stand-in for the platform: process-wide settings of the entity model.
namespace Lordetro.Em2s.Application.Configuration.Abstractions.Interfaces;

/// <summary>
/// Process-wide settings of the entity model.
/// </summary>
public sealed class Em2sSection
{
    /// <summary>
    /// Gets the current settings.
    /// </summary>
    public static Em2sSection Current { get; } = new();

    /// <summary>
    /// Gets the settings of every entity.
    /// </summary>
    public GlobalEntitiesSettings GlobalEntitiesSettings { get; } = new();
}

/// <summary>
/// Settings of every entity.
/// </summary>
public sealed class GlobalEntitiesSettings
{
    /// <summary>
    /// Gets or sets a value indicating whether JSON writes the instances of embedded references.
    /// </summary>
    public bool SerializeEmbeddedEntities { get; set; }
}
