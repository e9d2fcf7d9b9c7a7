// Stand-in for the platform: the configuration application facade over the model metadata.
using FendaVia.Em2s.Metadata;

namespace FendaVia.Em2s.Configuration;

/// <summary>
/// <see cref="IConfigurationApplication"/> over the registered model metadata.
/// </summary>
internal sealed class ConfigurationApplication : IConfigurationApplication
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationApplication"/> class.
    /// </summary>
    public ConfigurationApplication(IModelMetadata model)
    {
        this.Model = model;
    }

    /// <inheritdoc />
    public IModelMetadata Model { get; }
}
