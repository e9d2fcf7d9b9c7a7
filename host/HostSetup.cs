using FendaVia.Em2s.Sample;
using Lordetro.Em2s.Application.BuildingBlocks.Modularity;
using Lordetro.Em2s.Configuration.Services;

namespace Lordetro.Em2s.Configuration.Host;

/// <summary>
/// The platform host's part: the stand-in platform services, the configuration module's
/// initialization and its controllers. The tests build their service provider through it too.
/// </summary>
public static class HostSetup
{
    /// <summary>
    /// Registers the platform (with the sample model's builders), initializes <see cref="ConfigurationModule"/> and adds its controllers
    /// (also registered as services, so they can be resolved from the provider).
    /// </summary>
    public static void ConfigureServices(IServiceCollection services, IConfiguration configuration)
    {
        ArgumentNullException.ThrowIfNull(services);
        ArgumentNullException.ThrowIfNull(configuration);

        services.AddEm2sPlatform(configuration);
        services.AddSampleModelBuilders();

        var module = new ConfigurationModule();
        module.Initialize(new RuntimeInitializationContext(services, configuration));

        services.AddControllers()
            .AddApplicationPart(typeof(ConfigurationModule).Assembly)
            .AddControllersAsServices();
    }
}
