/*
 * Lists the transaction and the added, updated and deleted entities being confirmed for
 * synchronization. All four members are required, so initializers must set each.
 */
namespace Lordetro.Em2s.Configuration.Services
{
    public class SynchronizationConfirmationContext
    {
        public required Guid TransactionId { get; init; }
        
        public required AssetReadyForSynchronization[] AddedEntities { get; init; }

        public required UpdatedAssetReadyForSynchronization[] UpdatesEntities { get; init; }

        public required AssetReadyForSynchronization[] DeletedEntities { get; init; }
    }
}
