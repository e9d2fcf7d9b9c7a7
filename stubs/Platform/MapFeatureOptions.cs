// Stand-in for the platform: the registrations a module makes into the map feature.
using Lordetro.Em2s.Application.Web.API.Abstractions.Map;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.Map;

/// <summary>
/// Registrations of the map feature.
/// </summary>
public sealed class MapFeatureOptions
{
    private readonly IServiceCollection services;

    /// <summary>
    /// Creates the options over the service collection they register into.
    /// </summary>
    public MapFeatureOptions(IServiceCollection services)
    {
        this.services = services;
    }

    /// <summary>
    /// Registers <typeparamref name="TProvider"/> as the provider of the map content asked for with a
    /// source of type <typeparamref name="TSource"/>.
    /// </summary>
    public MapFeatureOptions RegisterMapContentProvider<TProvider, TSource>()
        where TProvider : class, IMapContentProvider
        where TSource : MapContentSourceBase
    {
        this.services.AddTransient<TProvider>();
        this.services.AddSingleton(new MapContentProviderRegistration(typeof(TSource), typeof(TProvider)));

        return this;
    }
}
