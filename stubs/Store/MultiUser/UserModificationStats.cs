// Stand-in for the platform: how many entities the current user changed in the current version, per entity type.
namespace FendaVia.Em2s.Configuration.MultiUser;

/// <summary>
/// Modification counts of one user in one configuration version.
/// </summary>
public class UserModificationStats
{
    /// <summary>
    /// Gets or sets the user the counts are for.
    /// </summary>
    public string UserName { get; set; }

    /// <summary>
    /// Gets or sets the version the counts are for (null when no version is open).
    /// </summary>
    public int? VersionId { get; set; }

    /// <summary>
    /// Gets or sets the number of distinct entities the user added, updated or deleted.
    /// </summary>
    public int ModifiedEntitiesCount { get; set; }

    /// <summary>
    /// Gets or sets the number of distinct modified entities per entity type (data contract full name).
    /// </summary>
    public Dictionary<string, int> ModificationsByEntityType { get; set; } = new();
}
