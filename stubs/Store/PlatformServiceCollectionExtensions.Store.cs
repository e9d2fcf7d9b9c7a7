// Stand-in for the platform: registers the configuration store, versions, multi-user, runtime, audit and state stand-ins.
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Configuration.Data;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Runtime;
using FendaVia.Em2s.Runtime.Services;
using Lordetro.Em2s.Application;
using Lordetro.Em2s.Application.Audit;
using Lordetro.Em2s.Configuration.Common;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Lordetro.Em2s.Application.BuildingBlocks.Modularity;

/// <summary>
/// Store area of the platform registration.
/// </summary>
public static partial class PlatformServiceCollectionExtensions
{
    /// <summary>
    /// Registers the store stand-ins. The store, the runtime state and the application state are process-wide
    /// singletons; what depends on the current user (repositories, version manager, audit) is scoped. The
    /// long-running queue is registered by the module itself.
    /// </summary>
    static partial void AddStoreStandIns(IServiceCollection services, IConfiguration configuration)
    {
        services.AddHttpContextAccessor();

        // Multi-user: the switch comes from the "MultiUserConfiguration" section; the user and context belong to the scope.
        services.TryAddSingleton(configuration.GetSection(MultiUserConfigurationOptions.SectionName).Get<MultiUserConfigurationOptions>() ?? new MultiUserConfigurationOptions());
        services.TryAddScoped<ConfigurationUserIdentityProvider>();
        services.TryAddScoped<IScopedConfigurationUserIdentityProvider>(sp => sp.GetRequiredService<ConfigurationUserIdentityProvider>());
        services.TryAddScoped<IConfigurationUserIdentityProvider>(sp => sp.GetRequiredService<ConfigurationUserIdentityProvider>());
        services.TryAddScoped<IConfigurationUserScope, ConfigurationUserScope>();

        // Store, versions and repositories.
        services.TryAddSingleton<ConfigurationStore>();
        services.TryAddSingleton<IConfigurationApplication, ConfigurationApplication>();
        services.TryAddScoped<ConfigurationVersionManager>();
        services.TryAddScoped<IConfigurationVersionManager>(sp => sp.GetRequiredService<ConfigurationVersionManager>());
        services.TryAddScoped<IConfigurationRepositoriesFactory, ConfigurationRepositoriesFactory>();
        services.TryAddScoped<IBulkEditionHierarchyEntityProviderRepository, BulkEditionHierarchyEntityProviderRepository>();
        services.TryAddEnumerable(ServiceDescriptor.Transient<IEntityDependenciesProvider, RunningVersionEntityDependenciesProvider>());

        // Runtime stand-in.
        services.TryAddSingleton<RuntimeState>();
        services.TryAddSingleton<IEm2sRuntime>(sp => sp.GetRequiredService<RuntimeState>());
        services.TryAddSingleton<IExecutionManager>(sp => sp.GetRequiredService<RuntimeState>());
        services.TryAddScoped<IRuntimeVersionManager, RuntimeVersionManager>();
        services.TryAddSingleton<IRootServiceProvider, RootServiceProvider>();

        // Audit log and application state.
        services.TryAddScoped<IAuditLogService, AuditLogService>();
        services.TryAddSingleton<ApplicationStateStore>();
    }
}
