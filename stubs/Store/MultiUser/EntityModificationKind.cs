// Stand-in for the platform: the kinds of change the store records per entity.
namespace FendaVia.Em2s.Configuration.MultiUser;

/// <summary>
/// Kind of entity change.
/// </summary>
internal enum EntityModificationKind
{
    /// <summary>The entity was added.</summary>
    Added,

    /// <summary>The entity was updated.</summary>
    Updated,

    /// <summary>The entity was deleted.</summary>
    Deleted,
}
