// Stand-in for the platform: the options of a configuration version validation.
namespace FendaVia.Em2s.Configuration;

/// <summary>
/// Options of <see cref="IConfigurationVersionManager.ValidateCurrent"/>.
/// </summary>
public class ConfigurationVersionValidationOptions
{
    /// <summary>
    /// Gets or sets the progress receiver (fraction from 0 to 1), or null.
    /// </summary>
    public IProgress<decimal>? Progress { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the entities are validated even when the version was
    /// validated since its last change.
    /// </summary>
    public bool Force { get; set; }
}
