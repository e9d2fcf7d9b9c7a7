// Stand-in for the platform: the map feature a module registers its map content providers into.
using Lordetro.Em2s.Application.BuildingBlocks.Modularity;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Lordetro.Em2s.Application.Map;

/// <summary>
/// Adds the map feature to <see cref="RuntimeFeatures"/>.
/// </summary>
public static class MapFeatureExtensions
{
    /// <summary>
    /// Lets a module register map content providers; the map content service is added once.
    /// </summary>
    public static RuntimeFeatures Map(this RuntimeFeatures features, Action<MapFeatureOptions> configure)
    {
        ArgumentNullException.ThrowIfNull(features);
        ArgumentNullException.ThrowIfNull(configure);

        features.Services.TryAddScoped<MapContentService>();
        configure(new MapFeatureOptions(features.Services));

        return features;
    }
}
