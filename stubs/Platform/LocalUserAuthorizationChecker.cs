// Stand-in for the platform: sign-in is not rebuilt; the local user holds the grants listed in the settings.
using Microsoft.Extensions.Configuration;

namespace Lordetro.Em2s.Application.Authorization;

/// <summary>
/// Checks grants against the list in the configuration section <see cref="GrantsSection"/>.
/// </summary>
public sealed class LocalUserAuthorizationChecker : IAuthorizationChecker
{
    /// <summary>
    /// The configuration section listing the local user's grants (an array of names).
    /// </summary>
    public const string GrantsSection = "Em2s:LocalUser:Grants";

    private readonly IConfiguration configuration;

    /// <summary>
    /// Creates the checker over the host's configuration.
    /// </summary>
    public LocalUserAuthorizationChecker(IConfiguration configuration)
    {
        this.configuration = configuration;
    }

    /// <summary>
    /// Whether the local user's grant list holds <paramref name="grant"/> (case-insensitive). The list
    /// is read on each call, so reloaded settings apply at once.
    /// </summary>
    public Task<bool> IsGrantedAsync(string grant)
    {
        if (string.IsNullOrWhiteSpace(grant))
        {
            return Task.FromResult(false);
        }

        var granted = this.configuration.GetSection(GrantsSection)
            .GetChildren()
            .Select(section => section.Value)
            .Any(value => string.Equals(value?.Trim(), grant, StringComparison.OrdinalIgnoreCase));

        return Task.FromResult(granted);
    }
}
