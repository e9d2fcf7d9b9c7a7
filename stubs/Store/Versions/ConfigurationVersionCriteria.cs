// Stand-in for the platform: the criteria that select configuration versions.
namespace FendaVia.Em2s.Configuration;

/// <summary>
/// Criteria used to select configuration versions; an empty criteria selects them all.
/// </summary>
public class ConfigurationVersionCriteria
{
    /// <summary>
    /// Gets or sets the identifier of the version to select.
    /// </summary>
    public int? VersionId { get; set; }
}
