// Stand-in for the platform: what a configuration user is doing, recorded with each change.
namespace Lordetro.Em2s.Configuration.Common;

/// <summary>
/// The kind of work a user does on the configuration in the current scope.
/// </summary>
public enum ConfigurationUserContext
{
    /// <summary>No context set.</summary>
    None,

    /// <summary>Reading entities.</summary>
    UserContentReading,

    /// <summary>Adding or updating entities.</summary>
    UserContent,

    /// <summary>Deleting entities.</summary>
    UserContentDeletion,

    /// <summary>Testing (applying) a version.</summary>
    Testing,

    /// <summary>Changes made by an automatic configuration (no user at hand).</summary>
    AutoConfiguration,
}
