// Stand-in for the platform: names of the feature flags of the entities feature.
namespace Lordetro.Em2s.Application.Entities;

/// <summary>
/// Feature flag names of the entities feature (read through Microsoft.FeatureManagement).
/// </summary>
public static class EntitiesFeatureFlags
{
    /// <summary>
    /// Stateless mode: workspace entities may be edited, each save applying or discarding the version.
    /// </summary>
    public const string Stateless = "Stateless";
}
