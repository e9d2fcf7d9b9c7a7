// Stand-in for the platform: registers the object stand-ins (geometry text, clock, quantities, expressions, time-series model types).
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration.TimeSeries;
using FendaVia.Em2s.Geography;
using FendaVia.Em2s.Metadata;
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Configuration.Common;
using Lordetro.Em2s.MathematicalExpression;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Lordetro.Em2s.Application.BuildingBlocks.Modularity;

/// <summary>
/// Registration of the object stand-ins.
/// </summary>
public static partial class PlatformServiceCollectionExtensions
{
    /// <summary>
    /// Registers the serializer's geometry text services, the clock, the standard quantities, the
    /// expression factory, the platform's time-series and geography model types, and the web answers'
    /// JSON options, which write entities through the entity serializer.
    /// </summary>
    static partial void AddObjectStandIns(IServiceCollection services, IConfiguration configuration)
    {
        services.TryAddSingleton<ITextGeometryServices, WktTextGeometryServices>();
        services.TryAddSingleton<ITimeService, TimeService>();
        services.TryAddScoped<IStandardQuantityService, StandardQuantityService>();
        services.TryAddSingleton<IMathematicalExpressionFactory, NCalcMathematicalExpressionFactory>();
        services.AddOptions<JsonOptions>().Configure<Em2sEntitiesJsonSerializer>((options, serializer) =>
            options.JsonSerializerOptions.Converters.Add(new EntityJsonConverter(serializer)));

        foreach (var modelType in new[]
                 {
                     typeof(TimeSeriesBase), typeof(TimeSeriesBase<double>), typeof(ScalarTimeSeries), typeof(Quantity),
                     typeof(TimeSeriesSource<double>), typeof(NoneDataConnectorSource),
                     typeof(ComputeMethodBase<double>),
                     typeof(Location), typeof(LineStringVisualOptions),
                 })
        {
            services.AddSingleton(new ModelTypeRegistration(modelType));
        }
    }
}
