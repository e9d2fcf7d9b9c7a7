// Stand-in for the platform: the grant names of the user profiles.
namespace Lordetro.Em2s.Application.Authorization;

/// <summary>
/// Grant names a profile can hold.
/// </summary>
public static class EmProfileGrant
{
    /// <summary>
    /// Access the configurator and read the configuration.
    /// </summary>
    public const string AccessConfiguratorInReadOnlyMode = "AccessConfiguratorInReadOnlyMode";

    /// <summary>
    /// Edit the configuration in the configurator.
    /// </summary>
    public const string AccessConfiguratorInEdition = "AccessConfiguratorInEdition";
}
