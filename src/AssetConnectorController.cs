using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Net.Http;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Lordetro.Em2s.Application.BuildingBlocks;
using Lordetro.Em2s.Configuration.Common;
using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Services
{
    /// <summary>
    /// With ApiController, a failed [Required] or binding check returns 400 before the action runs.
    /// LicenseCheckerFilter runs for every action and is resolved from the DI container, so it must
    /// be registered there.
    /// </summary>
    [ApiController]
    [Microsoft.AspNetCore.Mvc.Route("api/em2s.configuration/asset-connector")]
    [ServiceFilter(typeof(LicenseCheckerFilter))]
    [ApiExplorerSettings(
        GroupName = ConfigurationApiGroupNames.DefaultV1)]
    public class AssetConnectorController : ControllerBase
    {
        private readonly IAssetConnectorService assetConnectorService;

        /// <summary>
        /// Initializes a new instance of the <see cref="AssetConnectorController"/> class.
        /// </summary>
        /// <param name="assetConnectorService">The asset connector service.</param>
        public AssetConnectorController(IAssetConnectorService assetConnectorService)
        {
            this.assetConnectorService = assetConnectorService;
        }

        /// <summary>
        /// Starts the synchronization of the asset.
        /// </summary>
        /// <param name="assetConnectorId">The asset connector ID.</param>
        /// <returns>The long-running job of the synchronization operation.</returns>
        [HttpPost("synchronize")]
        public LongRunningJob Synchronize(
            [Required] Guid assetConnectorId)
        {
            AssetConnectorContext context = new AssetConnectorContext
            {
                AssetConnectorId = assetConnectorId
            };
            // Returns a job handle at once. The outcome is read by posting that handle to
            // synchronize/Wait.
            return this.assetConnectorService.Synchronize(context);
        }

        /// <summary>
        /// Waits for the synchronization operation to complete.
        /// </summary>
        /// <param name="operation">The long-running operation.</param>
        /// <returns>The results of the synchronization job, or not found if the operation is unknown.</returns>
        [HttpPost("synchronize/Wait")]
        public ActionResult<Common.LongRunningJobResults<AssetSynchronizationResultDto>> SynchronizeWaitEnd(
            Common.LongRunningJob operation)
        {
            ValidationHelper.IsNotNull(operation, nameof(operation));
            try
            {
                return Ok(this.assetConnectorService.SynchronizationWaitEnd(operation));
            }
            catch (LongRunningOperationNotFoundException)
            {
                // An unknown or expired operation maps to 404 with a localized message. Any other
                // exception propagates.
                return NotFound(ConfigurationResources.OperationNotFound);
            }
        }

        /// <summary>
        /// Starts the synchronization of the asset with additional input.
        /// </summary>
        /// <param name="assetConnectorId">The asset connector ID.</param>
        /// <param name="assetConnectorFile">The asset connector file content.</param>
        /// <returns>The long-running job of the synchronization operation.</returns>
        [HttpPost("synchronize-with-input")]
        public LongRunningJob SynchronizeWithInput(
            [Required] Guid assetConnectorId, [Required] IFormFile assetConnectorFile)
        {
            // The upload is buffered in memory, and ToArray copies it again. A 50 MB file
            // therefore briefly needs about 100 MB.
            using var ms = new MemoryStream();
            assetConnectorFile.CopyTo(ms);
            var fileBytes = ms.ToArray();
            // Same service call as Synchronize. The only difference is the file bytes, which reach
            // the data provider through the provider context.
            AssetConnectorContext context = new AssetConnectorContext
            {
                AssetConnectorId = assetConnectorId,
                AssetConnectorFileContent = fileBytes
            };
            return this.assetConnectorService.Synchronize(context);
        }

        /// <summary>
        /// Starts the confirmation of the asset synchronization.
        /// </summary>
        /// <param name="context">The synchronization confirmation context.</param>
        /// <returns>The long-running job of the confirmation operation.</returns>
        [HttpPost("synchronization/confirm")]
        public LongRunningJob ConfirmSynchronization(SynchronizationConfirmationContext context)
        {
            // Confirmation runs as its own job. Its outcome is read through
            // synchronization/confirm/Wait.
            return this.assetConnectorService.ConfirmSynchronization(context);
        }

        /// <summary>
        /// Waits for the synchronization confirmation operation to complete.
        /// </summary>
        /// <param name="operation">The long-running operation.</param>
        /// <returns>The results of the confirmation job, or not found if the operation is unknown.</returns>
        [HttpPost("synchronization/confirm/Wait")]
        public ActionResult<Common.LongRunningJobResults<ConfirmSynchronizationDto>> ConfirmSynchronizationWaitEnd(
            Common.LongRunningJob operation)
        {
            ValidationHelper.IsNotNull(operation, nameof(operation));
            try
            {
                return this.Ok(this.assetConnectorService.ConfirmSynchronizationWaitEnd(operation));
            }
            catch (LongRunningOperationNotFoundException)
            {
                // Same 404 mapping as for synchronization waits.
                return this.NotFound(ConfigurationResources.OperationNotFound);
            }
        }

        /// <summary>
        /// Cancels the synchronization confirmation operation.
        /// </summary>
        /// <param name="context">The synchronization confirmation context.</param>
        [HttpPost("synchronization/cancel")]
        public void CancelSynchronization(SynchronizationConfirmationContext context)
        {
            // A void action yields 200 with an empty body, and failures surface only as
            // exceptions.
            this.assetConnectorService.CancelSynchronization(context);
        }
    }
}
