// Stand-in for the platform: gives the configuration user of the current scope.
namespace Lordetro.Em2s.Configuration.Common;

/// <summary>
/// Provides the configuration user of the current scope.
/// </summary>
public interface IConfigurationUserIdentityProvider
{
    /// <summary>
    /// Gets the current user.
    /// </summary>
    ConfigurationUser GetUser();
}
