// Stand-in for the platform: the configurator feature a module registers its objects and builders into.
using Lordetro.Em2s.Application.BuildingBlocks.Modularity;

namespace Lordetro.Em2s.Application.Configurator;

/// <summary>
/// Adds the configurator feature to <see cref="RuntimeFeatures"/>.
/// </summary>
public static class ConfiguratorFeatureExtensions
{
    /// <summary>
    /// Lets a module register configurator objects and mass-edit table metadata builders.
    /// </summary>
    public static RuntimeFeatures Configurator(this RuntimeFeatures features, Action<ConfiguratorFeatureOptions> configure)
    {
        ArgumentNullException.ThrowIfNull(features);
        ArgumentNullException.ThrowIfNull(configure);

        configure(new ConfiguratorFeatureOptions(features.Services));

        return features;
    }
}
