/*
 * Asset connector synchronization run as long-running jobs: Synchronize and ConfirmSynchronization
 * each return a LongRunningJob that the caller passes to the matching WaitEnd method for typed
 * results.
 */
using Lordetro.Em2s.Configuration.Common;

namespace Lordetro.Em2s.Configuration.Services
{
  public interface IAssetConnectorService
  {
    LongRunningJob Synchronize(AssetConnectorContext context);
    LongRunningJobResults<AssetSynchronizationResultDto> SynchronizationWaitEnd(LongRunningJob operation);
    LongRunningJob ConfirmSynchronization(SynchronizationConfirmationContext context);
    LongRunningJobResults<ConfirmSynchronizationDto> ConfirmSynchronizationWaitEnd(LongRunningJob operation);
    void CancelSynchronization(SynchronizationConfirmationContext context);

  }
}
