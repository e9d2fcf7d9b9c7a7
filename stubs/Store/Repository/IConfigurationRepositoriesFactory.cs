// Stand-in for the platform: opens configuration repositories on versions.
namespace FendaVia.Em2s.Configuration;

/// <summary>
/// Opens <see cref="IConfigurationRepository"/> units of work.
/// </summary>
public interface IConfigurationRepositoriesFactory
{
    /// <summary>
    /// Opens a repository on a version; null opens it on the last version (read-only when there is none).
    /// </summary>
    IConfigurationRepository CreateConfigurationRepository(ConfigurationVersion? version);

    /// <summary>
    /// Opens a repository on the current (open) version, or on the last version when none is open.
    /// </summary>
    IConfigurationRepository CreateConfigurationRepositoryFromCurrentVersion();
}
