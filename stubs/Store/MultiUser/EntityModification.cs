// Stand-in for the platform: one recorded entity change (who, in which context, what, when).
using Lordetro.Em2s.Configuration.Common;

namespace FendaVia.Em2s.Configuration.MultiUser;

/// <summary>
/// A change made to an entity of a version.
/// </summary>
/// <param name="EntityId">The entity.</param>
/// <param name="EntityType">The entity's CLR type.</param>
/// <param name="UserIdentity">Who made the change (<see cref="ConfigurationUser.Identity"/>).</param>
/// <param name="Context">The work context of the change.</param>
/// <param name="Time">When the change was saved (UTC).</param>
/// <param name="Snapshot">The entity as saved (null for a deletion); never handed out as is.</param>
internal sealed record EntityModification(
    Guid EntityId,
    Type EntityType,
    string UserIdentity,
    ConfigurationUserContext Context,
    DateTime Time,
    IEntityBase? Snapshot);
