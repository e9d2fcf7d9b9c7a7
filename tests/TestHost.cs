using Lordetro.Em2s.Configuration.Host;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Configuration.Tests;

/// <summary>
/// Builds the service provider the way the host builds it, from the host's appsettings.json with
/// optional overrides.
/// </summary>
internal static class TestHost
{
    public static ServiceProvider Build(IDictionary<string, string?>? settings = null)
    {
        var configuration = new ConfigurationBuilder()
            .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json"))
            .AddInMemoryCollection(settings ?? new Dictionary<string, string?>())
            .Build();
        var services = new ServiceCollection();
        HostSetup.ConfigureServices(services, configuration);
        return services.BuildServiceProvider();
    }
}
