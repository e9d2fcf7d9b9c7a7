// Stand-in for the platform: registers the stand-in platform services the module runs on.
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.BuildingBlocks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.FeatureManagement;

namespace Lordetro.Em2s.Application.BuildingBlocks.Modularity;

/// <summary>
/// Registration of the stand-in platform; each area adds its services through its partial hook.
/// </summary>
public static partial class PlatformServiceCollectionExtensions
{
    /// <summary>
    /// Registers the platform services: configuration, logging, cache, feature flags, the local user's
    /// sign-in (its roles) and authorization,
    /// licence, then each area's stand-ins (model, objects, store, map and assets).
    /// </summary>
    public static IServiceCollection AddEm2sPlatform(this IServiceCollection services, IConfiguration configuration)
    {
        ArgumentNullException.ThrowIfNull(services);
        ArgumentNullException.ThrowIfNull(configuration);

        services.TryAddSingleton(configuration);
        services.AddLogging();
        services.AddMemoryCache();
        services.AddFeatureManagement(configuration);

        services.TryAddSingleton<IAuthorizationChecker, LocalUserAuthorizationChecker>();
        services.AddAuthentication(LocalUserAuthenticationHandler.SchemeName)
            .AddScheme<AuthenticationSchemeOptions, LocalUserAuthenticationHandler>(LocalUserAuthenticationHandler.SchemeName, null);
        services.TryAddSingleton<PlatformLicenseSource>();
        services.TryAddTransient<LicenseCheckerFilter>();

        AddModelStandIns(services, configuration);
        AddObjectStandIns(services, configuration);
        AddStoreStandIns(services, configuration);
        AddMapAndAssetStandIns(services, configuration);

        return services;
    }

    /// <summary>
    /// Entity model and model metadata.
    /// </summary>
    static partial void AddModelStandIns(IServiceCollection services, IConfiguration configuration);

    /// <summary>
    /// Criteria, results, serializer, geography, time series, expressions.
    /// </summary>
    static partial void AddObjectStandIns(IServiceCollection services, IConfiguration configuration);

    /// <summary>
    /// Configuration store, versions, multi-user, long-running jobs, runtime, audit, state.
    /// </summary>
    static partial void AddStoreStandIns(IServiceCollection services, IConfiguration configuration);

    /// <summary>
    /// Map and asset connector abstractions, sample model.
    /// </summary>
    static partial void AddMapAndAssetStandIns(IServiceCollection services, IConfiguration configuration);
}
