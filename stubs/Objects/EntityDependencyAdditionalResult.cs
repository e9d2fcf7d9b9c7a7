// Stand-in for the platform: one element that depends on an entity.
namespace Lordetro.Em2s.Configuration.Common;

/// <summary>
/// An element depending on an entity: a referencing entity, or a runtime element reported by a
/// dependencies provider.
/// </summary>
/// <param name="Id">The id of the depending element.</param>
/// <param name="Name">Its name.</param>
/// <param name="TypeDisplayName">The display name of its type.</param>
/// <param name="IsRuntimeDependency">True when the dependency comes from the runtime rather than the configuration.</param>
public sealed record EntityDependencyAdditionalResult(string Id, string? Name, string? TypeDisplayName, bool IsRuntimeDependency);
