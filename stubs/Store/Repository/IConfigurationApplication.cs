// Stand-in for the platform: the configuration application facade (gives the model to validation and criteria).
using FendaVia.Em2s.Metadata;

namespace FendaVia.Em2s.Configuration;

/// <summary>
/// The configuration application.
/// </summary>
public interface IConfigurationApplication
{
    /// <summary>
    /// Gets the model metadata.
    /// </summary>
    IModelMetadata Model { get; }
}
