// Stand-in for the platform's other modules: registers the sample model's form, hierarchy rules, icons, tree root and mass-edit view.
using Lordetro.Em2s.Configuration.Services;
using Lordetro.Em2s.Configuration.Services.ConfigurationTree;
using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s.Sample;

/// <summary>
/// Registers the sample model's builders into the module's builder interfaces.
/// </summary>
public static class SampleModelBuilders
{
    /// <summary>
    /// Adds the sample form builder, the sample configuration tree builder (hierarchy rules, icon classes, root node)
    /// and the sample mass-edit builder (time-series view of the sites).
    /// </summary>
    public static IServiceCollection AddSampleModelBuilders(this IServiceCollection services)
    {
        ArgumentNullException.ThrowIfNull(services);

        services.AddSingleton<IFormMetadataBuilder, SampleFormMetadataBuilder>();
        services.AddSingleton<IConfigurationTreeServiceBuilder, SampleConfigurationTreeServiceBuilder>();
        services.AddTransient<IMassEditTableMetadataBuilder, SampleMassEditTableMetadataBuilder>();
        return services;
    }
}
