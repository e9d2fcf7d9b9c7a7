// Stand-in for the platform: the registrations a module makes into the configurator feature.
using FendaVia.Em2s.Metadata;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.Configurator;

/// <summary>
/// Registrations of the configurator feature.
/// </summary>
public sealed class ConfiguratorFeatureOptions
{
    private readonly IServiceCollection services;

    /// <summary>
    /// Creates the options over the service collection they register into.
    /// </summary>
    public ConfiguratorFeatureOptions(IServiceCollection services)
    {
        this.services = services;
    }

    /// <summary>
    /// Adds <typeparamref name="T"/> to the model metadata, so the configurator can edit it.
    /// </summary>
    public ConfiguratorFeatureOptions RegisterObject<T>()
        where T : class
    {
        this.services.AddSingleton(new ModelTypeRegistration(typeof(T)));

        return this;
    }

    /// <summary>
    /// Registers <typeparamref name="T"/> as a transient under each interface it implements, so it is
    /// found among the mass-edit table metadata builders.
    /// </summary>
    public ConfiguratorFeatureOptions RegisterConfiguratorMassEditTableMetadataBuilder<T>()
        where T : class
    {
        foreach (var serviceType in typeof(T).GetInterfaces())
        {
            if (serviceType == typeof(IDisposable) || serviceType == typeof(IAsyncDisposable))
            {
                continue;
            }

            this.services.AddTransient(serviceType, typeof(T));
        }

        return this;
    }
}
