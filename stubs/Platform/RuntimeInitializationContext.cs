// Stand-in for the platform: what the runtime hands to a module at initialization.
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.BuildingBlocks.Modularity;

/// <summary>
/// The services, configuration and platform features offered to a module while it initializes.
/// </summary>
public sealed class RuntimeInitializationContext
{
    /// <summary>
    /// Creates the context over the host's services and configuration.
    /// </summary>
    public RuntimeInitializationContext(IServiceCollection services, IConfiguration configuration)
    {
        this.Services = services ?? throw new ArgumentNullException(nameof(services));
        this.Configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        this.Features = new RuntimeFeatures(services);
    }

    /// <summary>
    /// The host's service collection.
    /// </summary>
    public IServiceCollection Services { get; }

    /// <summary>
    /// The host's configuration.
    /// </summary>
    public IConfiguration Configuration { get; }

    /// <summary>
    /// The platform features (map, configurator, observability) a module registers into.
    /// </summary>
    public RuntimeFeatures Features { get; }
}
