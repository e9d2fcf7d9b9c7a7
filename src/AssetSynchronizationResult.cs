using FendaVia.Em2s;
using FendaVia.Em2s.Configuration.Services.AssetProvider;

namespace Lordetro.Em2s.Configuration.Services
{
    /// <summary>
    /// A synchronization preview kept until it is confirmed or cancelled: the entities to apply and their
    /// display form, the logs and the additional field descriptors.
    /// </summary>
    public class AssetSynchronizationResult
    {
        /// <summary>
        /// Creates a preview with logs only (a failed synchronization).
        /// </summary>
        public AssetSynchronizationResult(Guid transactionId, IEnumerable<AssetSynchronizationLog> logs)
            : this(transactionId, logs, [], [], [], [], [], [], [], [])
        {
        }

        /// <summary>
        /// Creates a preview.
        /// </summary>
        public AssetSynchronizationResult(
            Guid transactionId,
            IEnumerable<AssetSynchronizationLog> logs,
            IEnumerable<IEntityBase> addedEntities,
            IEnumerable<IEntityBase> deletedEntities,
            IEnumerable<IEntityBase> updatedEntities,
            IReadOnlyCollection<AssetSynchronizedEntity> addedAssetSynchronizedEntities,
            IReadOnlyCollection<AssetSynchronizedEntity> deletedAssetSynchronizedEntities,
            IReadOnlyCollection<AssetSynchronizedEntityWithUpdatedProperties> updatedAssetSynchronizedEntities,
            IReadOnlyCollection<AssetAdditionalFieldDescriptor> additionalEntityFields,
            IReadOnlyCollection<AssetAdditionalFieldDescriptor> additionalLogFields)
        {
            this.TransactionId = transactionId;
            this.Logs = logs?.ToArray() ?? [];
            this.AddedEntities = addedEntities?.ToArray() ?? [];
            this.DeletedEntities = deletedEntities?.ToArray() ?? [];
            this.UpdatedEntities = updatedEntities?.ToArray() ?? [];
            this.AddedAssetSynchronizedEntities = addedAssetSynchronizedEntities ?? [];
            this.DeletedAssetSynchronizedEntities = deletedAssetSynchronizedEntities ?? [];
            this.UpdatedAssetSynchronizedEntities = updatedAssetSynchronizedEntities ?? [];
            this.AdditionalEntityFields = additionalEntityFields ?? [];
            this.AdditionalLogFields = additionalLogFields ?? [];
        }

        /// <summary>
        /// The id a confirmation or cancellation names (empty for a failed synchronization).
        /// </summary>
        public Guid TransactionId { get; }

        /// <summary>
        /// The logs, errors first.
        /// </summary>
        public IReadOnlyCollection<AssetSynchronizationLog> Logs { get; }

        /// <summary>
        /// The entities to add.
        /// </summary>
        public IReadOnlyCollection<IEntityBase> AddedEntities { get; }

        /// <summary>
        /// The stored entities to delete.
        /// </summary>
        public IReadOnlyCollection<IEntityBase> DeletedEntities { get; }

        /// <summary>
        /// The stored entities with the provider's values applied.
        /// </summary>
        public IReadOnlyCollection<IEntityBase> UpdatedEntities { get; }

        /// <summary>
        /// The entities to add, as shown.
        /// </summary>
        public IReadOnlyCollection<AssetSynchronizedEntity> AddedAssetSynchronizedEntities { get; }

        /// <summary>
        /// The entities to delete, as shown.
        /// </summary>
        public IReadOnlyCollection<AssetSynchronizedEntity> DeletedAssetSynchronizedEntities { get; }

        /// <summary>
        /// The entities to update, as shown with their changes.
        /// </summary>
        public IReadOnlyCollection<AssetSynchronizedEntityWithUpdatedProperties> UpdatedAssetSynchronizedEntities { get; }

        /// <summary>
        /// The additional entity fields.
        /// </summary>
        public IReadOnlyCollection<AssetAdditionalFieldDescriptor> AdditionalEntityFields { get; }

        /// <summary>
        /// The additional log fields.
        /// </summary>
        public IReadOnlyCollection<AssetAdditionalFieldDescriptor> AdditionalLogFields { get; }
    }
}
