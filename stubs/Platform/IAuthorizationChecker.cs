// Stand-in for the platform: answers whether the current user holds a grant.
namespace Lordetro.Em2s.Application.Authorization;

/// <summary>
/// Checks the grants of the current user.
/// </summary>
public interface IAuthorizationChecker
{
    /// <summary>
    /// Whether the current user holds <paramref name="grant"/>.
    /// </summary>
    Task<bool> IsGrantedAsync(string grant);
}
