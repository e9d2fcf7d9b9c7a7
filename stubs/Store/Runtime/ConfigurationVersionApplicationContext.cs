// Stand-in for the platform: what applying a configuration version needs.
namespace Lordetro.Em2s.Configuration.Common;

/// <summary>
/// Parameters of a version application.
/// </summary>
public class ConfigurationVersionApplicationContext
{
    /// <summary>
    /// Gets or sets the version to apply, or null for the current one.
    /// </summary>
    public int? VersionId { get; set; }

    /// <summary>
    /// Gets or sets the progress receiver, or null.
    /// </summary>
    public IProgress<decimal>? Progress { get; set; }

    /// <summary>
    /// Gets or sets the user applying the version.
    /// </summary>
    public ConfigurationUser? User { get; set; }
}
