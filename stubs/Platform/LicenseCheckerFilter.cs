// Stand-in for the platform: the licence check in front of the licensed actions (its source always refuses).
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Logging;

namespace Lordetro.Em2s.Application.BuildingBlocks;

/// <summary>
/// Lets an action run only under a valid licence; otherwise the request answers 403.
/// Used as <c>[ServiceFilter(typeof(LicenseCheckerFilter))]</c>, so it is resolved from the services.
/// </summary>
public sealed class LicenseCheckerFilter : IAsyncAuthorizationFilter
{
    private readonly PlatformLicenseSource licenseSource;
    private readonly ILogger<LicenseCheckerFilter> logger;

    /// <summary>
    /// Creates the filter over the licence source.
    /// </summary>
    public LicenseCheckerFilter(PlatformLicenseSource licenseSource, ILogger<LicenseCheckerFilter> logger)
    {
        this.licenseSource = licenseSource;
        this.logger = logger;
    }

    /// <summary>
    /// Refuses the request with 403 when the licence check fails.
    /// </summary>
    public Task OnAuthorizationAsync(AuthorizationFilterContext context)
    {
        ArgumentNullException.ThrowIfNull(context);

        if (!this.licenseSource.IsLicensed(out var reason))
        {
            this.logger.LogWarning("Licence refused for {Action}: {Reason}", context.ActionDescriptor.DisplayName, reason);
            context.Result = new ObjectResult(new ProblemDetails
            {
                Status = StatusCodes.Status403Forbidden,
                Title = "Licence refused",
                Detail = reason,
            })
            {
                StatusCode = StatusCodes.Status403Forbidden,
            };
        }

        return Task.CompletedTask;
    }
}
