/*
 * Carries the identifier of one entity selected for synchronization.
 */
namespace Lordetro.Em2s.Configuration.Services
{
    public class AssetReadyForSynchronization
    {
        public required Guid EntityID { get; init; }
    }
}
