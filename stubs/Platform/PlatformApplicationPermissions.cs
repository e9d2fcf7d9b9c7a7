// Stand-in for the platform: the permission names of the platform's applications.
namespace Lordetro.Em2s.Application.Authorization;

/// <summary>
/// Permission names checked through <see cref="IAuthorizationChecker"/>.
/// </summary>
public static class PlatformApplicationPermissions
{
    /// <summary>
    /// Access the configurator and read the configuration.
    /// </summary>
    public const string AccessConfiguratorInReadOnlyMode = EmProfileGrant.AccessConfiguratorInReadOnlyMode;

    /// <summary>
    /// Edit the configuration in the configurator.
    /// </summary>
    public const string AccessConfiguratorInEdition = EmProfileGrant.AccessConfiguratorInEdition;
}
