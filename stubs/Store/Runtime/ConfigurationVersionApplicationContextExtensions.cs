// Stand-in for the platform: helpers on the version application context.
using Lordetro.Em2s.Configuration.Common;

namespace Lordetro.Em2s.Configuration.Context;

/// <summary>
/// Extensions of <see cref="ConfigurationVersionApplicationContext"/>.
/// </summary>
public static class ConfigurationVersionApplicationContextExtensions
{
    /// <summary>
    /// The name used when the context carries no user.
    /// </summary>
    private const string DefaultUserName = "system";

    /// <summary>
    /// Gets the identity of the context's user, or <see cref="DefaultUserName"/>.
    /// </summary>
    public static string GetUsernameOrDefault(this ConfigurationVersionApplicationContext context)
    {
        ArgumentNullException.ThrowIfNull(context);
        return string.IsNullOrWhiteSpace(context.User?.Name) ? DefaultUserName : context.User.Identity;
    }
}
