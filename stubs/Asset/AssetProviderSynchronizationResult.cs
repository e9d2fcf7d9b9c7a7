// Stand-in for the platform: what a data provider returns; the module names it in its own namespace
// (Services.AssetProviderSynchronizationResult in AssetConnector.cs), and the provider base must name it, so it lives here.
using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// The changes a data provider proposes, with its logs by severity.
/// </summary>
public class AssetProviderSynchronizationResult
{
    /// <summary>
    /// Creates an empty result whose additional fields come from <paramref name="additionalFieldsProvider"/>.
    /// </summary>
    public AssetProviderSynchronizationResult(IAssetAdditionalFieldsProvider additionalFieldsProvider)
    {
        this.AdditionalFieldsProvider = additionalFieldsProvider ?? throw new ArgumentNullException(nameof(additionalFieldsProvider));
    }

    /// <summary>
    /// New entities to add (an entity without parent gets the connector's default parent).
    /// </summary>
    public List<EntityBase> AddedEntities { get; } = new List<EntityBase>();

    /// <summary>
    /// Entities to update: each carries the id of a stored entity and the full set of its new values.
    /// </summary>
    public List<EntityBase> UpdatedEntities { get; } = new List<EntityBase>();

    /// <summary>
    /// Ids of the stored entities to delete.
    /// </summary>
    public List<Guid> DeletedEntities { get; } = new List<Guid>();

    /// <summary>
    /// Error logs.
    /// </summary>
    public List<AssetSynchronizationLog> Errors { get; } = new List<AssetSynchronizationLog>();

    /// <summary>
    /// Warning logs.
    /// </summary>
    public List<AssetSynchronizationLog> Warnings { get; } = new List<AssetSynchronizationLog>();

    /// <summary>
    /// Information logs.
    /// </summary>
    public List<AssetSynchronizationLog> Informations { get; } = new List<AssetSynchronizationLog>();

    /// <summary>
    /// Whether the proposed changes may be confirmed (a provider typically sets false when it logged errors).
    /// </summary>
    public bool CanSynchronize { get; set; } = true;

    /// <summary>
    /// The provider of the extra columns shown next to entities and logs.
    /// </summary>
    public IAssetAdditionalFieldsProvider AdditionalFieldsProvider { get; }
}
