// Stand-in for the platform: the configuration user of a scope, taken from the signed-in HTTP user or the machine user.
using Microsoft.AspNetCore.Http;

namespace Lordetro.Em2s.Configuration.Common;

/// <summary>
/// Scoped identity provider: the user set on the scope, otherwise the HTTP request's user name,
/// otherwise the name of the operating-system user running the host (sign-in is not rebuilt).
/// </summary>
internal sealed class ConfigurationUserIdentityProvider : IScopedConfigurationUserIdentityProvider
{
    private readonly IHttpContextAccessor httpContextAccessor;
    private ConfigurationUser? user;
    private string? context;

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationUserIdentityProvider"/> class.
    /// </summary>
    public ConfigurationUserIdentityProvider(IHttpContextAccessor httpContextAccessor)
    {
        this.httpContextAccessor = httpContextAccessor;
    }

    /// <inheritdoc />
    public ConfigurationUser GetUser()
    {
        var current = this.user ?? new ConfigurationUser(this.GetAmbientUserName());
        return this.context is null ? current : current with { Context = this.context };
    }

    /// <inheritdoc />
    public void SetUser(ConfigurationUser user)
    {
        ArgumentNullException.ThrowIfNull(user);
        this.user = user;
    }

    /// <inheritdoc />
    public void SetContext(string context)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(context);
        this.context = context;
    }

    /// <inheritdoc />
    public void ResetContext()
    {
        this.context = null;
    }

    private string GetAmbientUserName()
    {
        var name = this.httpContextAccessor.HttpContext?.User?.Identity?.Name;
        return string.IsNullOrWhiteSpace(name) ? Environment.UserName : name;
    }
}
