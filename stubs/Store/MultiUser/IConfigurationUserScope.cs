// Stand-in for the platform: the kind of work done in the current scope, recorded with each change.
namespace Lordetro.Em2s.Configuration.Common;

/// <summary>
/// The configuration work context of the current scope.
/// </summary>
public interface IConfigurationUserScope
{
    /// <summary>
    /// Gets the current context.
    /// </summary>
    ConfigurationUserContext Context { get; }

    /// <summary>
    /// Sets the current context.
    /// </summary>
    void SetContext(ConfigurationUserContext context);
}
