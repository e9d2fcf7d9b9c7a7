// Stand-in for the platform: sign-in is not rebuilt; every request is the local user, with the roles listed in the settings.
using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Lordetro.Em2s.Application.Authorization;

/// <summary>
/// Authenticates every request as the local user, whose role claims are read from the configuration
/// section <see cref="RolesSection"/>, so that <c>HttpContext.User</c> carries them.
/// </summary>
public sealed class LocalUserAuthenticationHandler : AuthenticationHandler<AuthenticationSchemeOptions>
{
    /// <summary>
    /// The name of the authentication scheme.
    /// </summary>
    public const string SchemeName = "LocalUser";

    /// <summary>
    /// The configuration section listing the local user's roles (an array of names).
    /// </summary>
    public const string RolesSection = "Em2s:LocalUser:Roles";

    private readonly IConfiguration configuration;

    /// <summary>
    /// Creates the handler over the host's configuration.
    /// </summary>
    public LocalUserAuthenticationHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder, IConfiguration configuration)
        : base(options, logger, encoder)
    {
        this.configuration = configuration;
    }

    /// <summary>
    /// Succeeds with the local user: one role claim per role in the settings (read on each request).
    /// </summary>
    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        var roles = this.configuration.GetSection(RolesSection)
            .GetChildren()
            .Select(section => section.Value?.Trim())
            .Where(value => !string.IsNullOrEmpty(value))
            .Select(value => new Claim(ClaimTypes.Role, value!));
        var principal = new ClaimsPrincipal(new ClaimsIdentity(roles, SchemeName));
        return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(principal, SchemeName)));
    }
}
