// Stand-in for the platform: feature flag helpers of the configuration editing.
using Lordetro.Em2s.Application.Entities;
using Microsoft.FeatureManagement;

namespace Lordetro.Em2s.Configuration.Editing;

/// <summary>
/// Feature flag helpers over <see cref="IFeatureManager"/>.
/// </summary>
public static class FeatureManagerExtensions
{
    /// <summary>
    /// Whether the "Stateless" feature flag is on.
    /// </summary>
    public static bool IsStatelessFeatureEnabled(this IFeatureManager featureManager)
    {
        ArgumentNullException.ThrowIfNull(featureManager);

        return featureManager.IsEnabledAsync(EntitiesFeatureFlags.Stateless).GetAwaiter().GetResult();
    }
}
