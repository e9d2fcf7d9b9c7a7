// Stand-in for the platform: registers the map/asset stand-ins and the sample model types.
using FendaVia.Em2s.Metadata;
using FendaVia.Em2s.Sample;
using Lordetro.Em2s.Application.AssetConnector;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.BuildingBlocks.Modularity;

/// <summary>
/// Registration of the map and asset stand-ins.
/// </summary>
public static partial class PlatformServiceCollectionExtensions
{
    /// <summary>
    /// Registers the asset data provider base and the sample model (site, station and its operator, pipe, CSV asset provider)
    /// into the model metadata. The map and asset abstractions themselves hold no services.
    /// </summary>
    static partial void AddMapAndAssetStandIns(IServiceCollection services, IConfiguration configuration)
    {
        foreach (var modelType in new[]
                 {
                     typeof(AssetConnectorProviderBase),
                     typeof(SampleSite), typeof(SampleStation), typeof(SampleStationOperator), typeof(SamplePipe), typeof(SampleCsvAssetProvider),
                 })
        {
            services.AddSingleton(new ModelTypeRegistration(modelType));
        }
    }
}
