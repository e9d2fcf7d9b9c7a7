// Stand-in for the platform: the options of a configuration version closing.
namespace FendaVia.Em2s.Configuration;

/// <summary>
/// Options of <see cref="IConfigurationVersionManager.CloseCurrent"/>.
/// </summary>
public class ConfigurationVersionClosingOptions
{
    /// <summary>
    /// Gets or sets the progress receiver (fraction from 0 to 1), or null.
    /// </summary>
    public IProgress<decimal>? Progress { get; set; }
}
