namespace Lordetro.Em2s.Configuration.Services
{
    using Microsoft.AspNetCore.Mvc;
    using FendaVia.Em2s;
    using Lordetro.Em2s.Application.BuildingBlocks;

    /// <summary>
    /// Two-step flow: first propose a mapping from the CSV header and template, then import with
    /// the edited mapping.
    /// </summary>
    [ApiController]
    [Route("api/em2s.configuration/mass-import")]
    [ApiExplorerSettings(GroupName = ConfigurationApiGroupNames.DefaultV1)]
    [ServiceFilter(typeof(LicenseCheckerFilter))]
    [Application.Authorization.Grant(Application.Authorization.EmProfileGrant.AccessConfiguratorInEdition)]
    public class MassImportController : ControllerBase
    {
        private readonly IMassImportControllerService massImportControllerService;

        public MassImportController(IMassImportControllerService massImportControllerService)
        {
            this.massImportControllerService = massImportControllerService;
        }

        /// <summary>
        /// Returns the mapping configuration of the given csv content.
        /// This configuration needs to be validated before entities can be imported using method ImportEntities.
        /// </summary>
        /// <param name="jsonBody">The data needed to determine the mapping configuration.</param>
        /// <returns>A mapping configuration which describes the matching between entities and input columns.</returns>
        [HttpPost("mappingconfiguration")]
        public ActionResult<MassImportMappingConfiguration> GetImportConfiguration([FromBody] string jsonBody)
        {
            ValidationHelper.IsNotNull(jsonBody, nameof(jsonBody));

            // The service already returns serialized JSON, so it goes out as raw content rather
            // than being serialized again.
            return this.Content(this.massImportControllerService.GetImportConfiguration(jsonBody));
        }

        /// <summary>
        /// Imports entities from a given mapping configuration.
        /// Use method GetImportConfiguration to get a first configuration mapping and configure it before calling this method.
        /// </summary>
        /// <param name="persists">Are the imported entities persisted ?</param>
        /// <param name="jsonBody">The data needed to import entities.</param>
        /// <returns>An array of create entities.</returns>
        [HttpPost("importentities/{persists}")]
        public ActionResult<MassImportResult> ImportEntities([FromRoute] bool persists, [FromBody] string jsonBody)
        {
            ValidationHelper.IsNotNull(jsonBody, nameof(jsonBody));

            return this.Content(this.massImportControllerService.ImportEntities(persists, jsonBody));
        }
    }
}
