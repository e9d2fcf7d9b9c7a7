// Stand-in for the platform: the entry point of the platform features that modules register into.
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.BuildingBlocks.Modularity;

/// <summary>
/// The platform features; each feature adds an extension method (Map, Configurator, Observability).
/// </summary>
public sealed class RuntimeFeatures
{
    /// <summary>
    /// Creates the features over the host's services.
    /// </summary>
    public RuntimeFeatures(IServiceCollection services)
    {
        this.Services = services;
    }

    /// <summary>
    /// The service collection the features register into.
    /// </summary>
    public IServiceCollection Services { get; }
}
