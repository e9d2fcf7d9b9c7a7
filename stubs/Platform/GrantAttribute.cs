// Stand-in for the platform: an authorization filter that lets an action run only for a user holding a grant.
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.Authorization;

/// <summary>
/// Requires the current user to hold <see cref="Grant"/>; otherwise the request answers 403.
/// On a controller and on its action, both grants are required.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
public sealed class GrantAttribute : Attribute, IAsyncAuthorizationFilter
{
    /// <summary>
    /// Creates the attribute for one grant.
    /// </summary>
    public GrantAttribute(string grant)
    {
        this.Grant = grant;
    }

    /// <summary>
    /// The required grant.
    /// </summary>
    public string Grant { get; }

    /// <summary>
    /// Refuses the request with 403 when the user does not hold the grant.
    /// </summary>
    public async Task OnAuthorizationAsync(AuthorizationFilterContext context)
    {
        ArgumentNullException.ThrowIfNull(context);

        if (context.Result is not null)
        {
            return;
        }

        var checker = context.HttpContext.RequestServices.GetRequiredService<IAuthorizationChecker>();
        if (!await checker.IsGrantedAsync(this.Grant).ConfigureAwait(false))
        {
            context.Result = new ObjectResult(new ProblemDetails
            {
                Status = StatusCodes.Status403Forbidden,
                Title = "Forbidden",
                Detail = $"The grant '{this.Grant}' is required.",
            })
            {
                StatusCode = StatusCodes.Status403Forbidden,
            };
        }
    }
}
