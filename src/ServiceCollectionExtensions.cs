/*
 * Registers the module's configuration services in a dependency injection container and sets one
 * global serializer option. Most services are transient. The bulk edition controller service,
 * mapper and hierarchy provider are scoped, and the queue, the JSON serializer and the two bulk
 * edition metadata services are singletons. The method returns the same collection, so calls can
 * be chained.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using Lordetro.Em2s.Application.Configuration.Abstractions.Interfaces;
using Lordetro.Em2s.Application.Configurator;
using Lordetro.Em2s.Application.Web.API.Abstractions.Map;
using Lordetro.Em2s.Configuration.Common;
using Lordetro.Em2s.Configuration.Services.BulkEdition;
using Lordetro.Em2s.Configuration.Services.ConfigurationTree;

namespace Lordetro.Em2s.Configuration.Services;

[ExcludeFromCodeCoverage]
public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddEm2sConfigurationServices(this IServiceCollection services, IConfiguration configuration)
    {
        ValidationHelper.IsNotNull(services);

        // Built once by a factory that takes a logger from the container. GetService yields null
        // if no logger is registered.
        services.AddSingleton(sp => new LongRunningQueue(sp.GetService<ILogger<LongRunningQueue>>()));
        services.AddTransient<IEntityRepository, EntityRepository>();
        // These three are built through static factory methods that receive the service provider.
        services.AddTransient<IConfigurationTreeService>(ConfigurationTreeService.Factory);
        services.AddTransient<IFormMetadataService>(FormMetadataService.Factory);
        services.AddTransient<IMassEditionBuilderContext>(MassEditionBuilderContext.Factory);
        services.AddTransient<IEntityNodeConverter, EntityNodeConverter>();
        services.AddSingleton<Em2sEntitiesJsonSerializer>();
        // EntitiesControllerService backs two interfaces. Because it is transient, each resolution
        // creates a separate instance.
        services.AddTransient<IEntitiesControllerService, EntitiesControllerService>();
        services.AddTransient<IMassEditEntitiesControllerService, EntitiesControllerService>();
        services.AddTransient<IMassEditionMetadataControllerService, MassEditionMetadataControllerService>();
        services.AddTransient<IMassImportControllerService, MassImportControllerService>();
        services.AddTransient<IMetadataControllerService, MetadataControllerService>();
        services.AddTransient<IConfigurationVersionService, ConfigurationVersionService>();
        services.AddTransient<IExecutionVersionManager, ExecutionVersionManager>();
        services.AddTransient<IEntityNodeConverterBehavior, DefaultEntityNodeConverterBehavior>();
        services.AddTransient<IMapEntitiesControllerService, MapEntitiesControllerService>();
        services.AddTransient<IMapViewConfigurationAdditionalMapLayersProvider, MapViewConfigurationVirtualMapLayersProvider>();
        services.AddTransient<IVirtualMapEntityProvider, VirtualMapEntityProvider>();
        services.AddTransient<IAssetConnectorService, AssetConnectorService>();
        services.AddScoped<BulkEditionTimeSeriesControllerService>();
        services.AddScoped<BulkEditionTimeSeriesMapper>();
        services.AddSingleton<BulkEditionTimeSeriesMetadataService>();
        services.AddSingleton<BulkEditionEntityMetadataService>();
        services.AddScoped<BulkEditionHierarchyEntityProvider>();
        
        // Changes a process-wide setting as a side effect of registration, so embedded entities
        // are serialized whenever this method has run.
        Em2sSection.Current.GlobalEntitiesSettings.SerializeEmbeddedEntities = true;

        return services;
    }
}
