// Stand-in for the platform: the multi-user configuration switch, read from the "MultiUserConfiguration" settings section.
namespace Lordetro.Em2s.Configuration.Common;

/// <summary>
/// Multi-user configuration options (settings section <see cref="SectionName"/>).
/// </summary>
public class MultiUserConfigurationOptions
{
    /// <summary>
    /// The settings section the options are read from.
    /// </summary>
    public const string SectionName = "MultiUserConfiguration";

    /// <summary>
    /// Gets or sets a value indicating whether several users edit the configuration at once (conflicts are reported).
    /// </summary>
    public bool Enabled { get; set; }
}
