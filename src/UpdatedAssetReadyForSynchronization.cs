/*
 * Extends a selected entity with the names of properties to update.
 */
namespace Lordetro.Em2s.Configuration.Services
{
    public class UpdatedAssetReadyForSynchronization : AssetReadyForSynchronization
    {
        public required string[] PropertiesToUpdate { get; init; }
    }
}
