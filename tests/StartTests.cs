using Lordetro.Em2s.Configuration.Services;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Configuration.Tests;

public class StartTests
{
    [Fact]
    public async Task SettingsListTheRegisteredTypesAndTheMassEditConfiguration()
    {
        using var provider = TestHost.Build();
        using var scope = provider.CreateScope();
        var controller = scope.ServiceProvider.GetRequiredService<ConfigurationSettingsController>();

        var settings = await controller.GetSettings();

        Assert.Contains(settings.MetaData.OfType<ClientTypeMetadataBase>(), t => t.TypeName == "http://schemas.vendor.example/configuration/1.0.0/AssetConnector");
        Assert.NotEmpty(settings.MassEditionConfiguration.ColumnConverters);
        Assert.False(settings.IsReadOnly);
    }
}
