// Stand-in for the platform: the scope-bound configuration user, which a job or a workspace call can set.
namespace Lordetro.Em2s.Configuration.Common;

/// <summary>
/// The configuration user of one service scope; it can be set (e.g. in a job's own scope) or put in a named context.
/// </summary>
public interface IScopedConfigurationUserIdentityProvider : IConfigurationUserIdentityProvider
{
    /// <summary>
    /// Sets the user of this scope.
    /// </summary>
    void SetUser(ConfigurationUser user);

    /// <summary>
    /// Puts the user of this scope in a named identity context (e.g. "workspace").
    /// </summary>
    void SetContext(string context);

    /// <summary>
    /// Removes the identity context.
    /// </summary>
    void ResetContext();
}
