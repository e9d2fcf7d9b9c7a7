// Stand-in for the platform: creates, closes, reopens, validates and deletes configuration versions.
using FendaVia.Em2s.Configuration.MultiUser;

namespace FendaVia.Em2s.Configuration;

/// <summary>
/// Manages configuration versions. At most one version is open (current): the last one, while it has no end date.
/// </summary>
public interface IConfigurationVersionManager
{
    /// <summary>
    /// Gets the versions matching the criteria, ordered by id (detached copies).
    /// </summary>
    ConfigurationVersion[] Get(ConfigurationVersionCriteria criteria);

    /// <summary>
    /// Gets the current (open) version, or null.
    /// </summary>
    ConfigurationVersion? GetCurrent();

    /// <summary>
    /// Stores a new version, open, holding a copy of the previous version's entities; sets its id, start date and previous id.
    /// </summary>
    void Create(ConfigurationVersion version);

    /// <summary>
    /// Updates the name and description of a stored version.
    /// </summary>
    void Update(ConfigurationVersion version);

    /// <summary>
    /// Validates the current version and, when it has no failures, closes it (sets its end date).
    /// </summary>
    ConfigurationVersionValidationResults CloseCurrent(ConfigurationVersionClosingOptions options);

    /// <summary>
    /// Validates every entity of the current version.
    /// </summary>
    ConfigurationVersionValidationResults ValidateCurrent(ConfigurationVersionValidationOptions options);

    /// <summary>
    /// Reopens the last version (removes its end date) and returns it.
    /// </summary>
    ConfigurationVersion OpenLast();

    /// <summary>
    /// Deletes the current version and its entities.
    /// </summary>
    void DeleteCurrent();

    /// <summary>
    /// Gets the current user's modification counts in the current version.
    /// </summary>
    UserModificationStats GetUserModificationStats();
}
