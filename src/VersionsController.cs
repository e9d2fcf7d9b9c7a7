using Microsoft.AspNetCore.Mvc;

using FendaVia.Em2s;
using FendaVia.Em2s.Configuration.MultiUser;

using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.BuildingBlocks;
using Lordetro.Em2s.Configuration.Common;

namespace Lordetro.Em2s.Configuration.Services
{
    /// <summary>
    /// Contrôleur des versions
    /// </summary>
    [ApiController]
    [Route("api/em2s.configuration/versions")]
    [ApiExplorerSettings(GroupName = ConfigurationApiGroupNames.DefaultV1)]
    public class VersionsController : ControllerBase
    {
        /// <summary>
        /// Service des version de configuration
        /// </summary>
        private readonly IConfigurationVersionService configurationVersionService;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="configurationVersionService">Configuration version service.</param>
        public VersionsController(IConfigurationVersionService configurationVersionService)
        {
            this.configurationVersionService = configurationVersionService;
        }

        /// <summary>
        /// Cloture du travail de la version actuelle de la configuration.
        /// </summary>
        [HttpPost("closecurrent")]
        [Grant(EmProfileGrant.AccessConfiguratorInEdition)]
        [ServiceFilter(typeof(LicenseCheckerFilter))]
        public LongRunningJob CloseCurrent()
        {
            // Returns at once with a job handle; the client posts that handle to closeCurrent/Wait
            // to get the validation results.
            return configurationVersionService.CloseCurrent();
        }

        /// <summary>
        /// Attend la fin de l'opération de cloture de la version.
        /// </summary>
        /// <param name="operation">L'opération.</param>
        /// <returns>Les résultats.</returns>
        [HttpPost("closeCurrent/Wait")]
        [ServiceFilter(typeof(LicenseCheckerFilter))]
        public ActionResult<LongRunningJobResults<ConfigurationVersionValidationResultsDto>> CloseCurrentWaitEnd(
            LongRunningJob operation)
        {
            // Throws before the wait when no operation was posted, so the service never receives a
            // null job.
            ValidationHelper.IsNotNull(operation, nameof(operation));

            try
            {
                // Wrapped in Ok, unlike the validation wait below, which relies on the implicit
                // conversion to ActionResult; both return the same results type.
                return Ok(configurationVersionService.WaitEnd(operation));
            }
            catch (LongRunningOperationNotFoundException)
            {
                // An unknown or expired job id surfaces as 404 rather than a server error, so
                // callers can tell a lost operation from a failed one.
                return NotFound(ConfigurationResources.OperationNotFound);
            }
        }

        /// <summary>
        /// Création d'une nouvelle version.
        /// </summary>
        /// <param name="versionName">Nom de la nouvelle version.</param>
        /// <param name="versionDescription">Description de la nouvelle version.</param>
        [HttpPost("createnew")]
        [ServiceFilter(typeof(LicenseCheckerFilter))]
        [Grant(EmProfileGrant.AccessConfiguratorInEdition)]
        public ConfigurationVersionDto CreateNewVersion(
            string versionName = "",
            string versionDescription = "")
        {
            // Empty name and description are passed through unchanged when the query omits them;
            // any defaulting or rejection is left to the service.
            return new ConfigurationVersionDto(
                configurationVersionService.CreateNewVersion(versionName, versionDescription));
        }

        /// <summary>
        /// Supprime la dernière version.
        /// </summary>
        [HttpDelete("deletecurrent")]
        [ServiceFilter(typeof(LicenseCheckerFilter))]
        [Grant(EmProfileGrant.AccessConfiguratorInEdition)]
        public void DeleteCurrentVersion()
        {
            configurationVersionService.DeleteCurrentVersion();
        }

        /// <summary>
        /// Obtention de la version au travail si on est en cours d'édition. Sinon null.
        /// </summary>
        /// <returns>Version au travail ou null.</returns>
        [HttpGet("currentVersion")]
        public ConfigurationVersionDto? GetCurrentVersion()
        {
            var currentVersion = configurationVersionService.GetCurrentVersion();
            // Null means no version is being edited; this is the only endpoint here that returns
            // null instead of throwing or wrapping.
            return currentVersion == null ? null : new ConfigurationVersionDto(currentVersion);
        }

        /// <summary>
        /// Obtient les versions.
        /// </summary>
        /// <returns>Le tableau des versions.</returns>
        [HttpGet()]
        [Produces(typeof(ConfigurationVersionDto[]))]
        [ServiceFilter(typeof(LicenseCheckerFilter))]
        [Grant(EmProfileGrant.AccessConfiguratorInReadOnlyMode)]
        public ActionResult<ConfigurationVersionDto[]> GetVersions()
        {
            // Materialized to an array so the response is fully built before serialization.
            return configurationVersionService.GetVersions().Select(v => new ConfigurationVersionDto(v))
                .ToArray();
        }

        /// <summary>
        /// Ouvre en lecture seule la dernière version de la configuration.
        /// </summary>
        [HttpPost("openlast")]
        [ServiceFilter(typeof(LicenseCheckerFilter))]
        [Grant(EmProfileGrant.AccessConfiguratorInReadOnlyMode)]
        public ConfigurationVersionDto OpenLastVersion()
        {
            return new ConfigurationVersionDto(configurationVersionService.OpenLastVersion());
        }

        /// <summary>
        /// Mise à jour d'une version.
        /// </summary>
        /// <param name="versionName">Nom de la version.</param>
        /// <param name="versionDescription">Description de la version.</param>
        /// <param name="versionId">Identifiant de la version.</param>
        [HttpPost("update")]
        [ServiceFilter(typeof(LicenseCheckerFilter))]
        [Grant(EmProfileGrant.AccessConfiguratorInEdition)]
        public void UpdateVersion(
            string versionName = "",
            string versionDescription = "",
            int versionId = 0)
        {
            // With no query values the service receives empty strings and id 0, so it must treat 0
            // as "no id" or reject it.
            configurationVersionService.UpdateVersion(versionName, versionDescription, versionId);
        }

        /// <summary>
        /// Validation de la configuration au travail.
        /// </summary>
        [HttpPost("validateCurrent")]
        [ServiceFilter(typeof(LicenseCheckerFilter))]
        [Grant(EmProfileGrant.AccessConfiguratorInEdition)]
        public LongRunningJob ValidateCurrentVersion()
        {
            // Starts validation as a long-running job; results are only available through
            // validateCurrent/Wait with the returned handle.
            return configurationVersionService.ValidateCurrentVersion();
        }

        /// <summary>
        /// Attend la fin de l'opération de validation de la configuration.
        /// </summary>
        /// <param name="operation">L'opération.</param>
        /// <returns>Les résultats.</returns>
        [HttpPost("validateCurrent/Wait")]
        [ServiceFilter(typeof(LicenseCheckerFilter))]
        public ActionResult<LongRunningJobResults<ConfigurationVersionValidationResultsDto>>
            ValidateCurrentVersionWaitEnd(
                LongRunningJob operation)
        {
            // The wait endpoints carry only the license filter, no Grant, so access depends on
            // holding a valid job handle.
            ValidationHelper.IsNotNull(operation, nameof(operation));

            try
            {
                return configurationVersionService.WaitEnd(operation);
            }
            catch (LongRunningOperationNotFoundException)
            {
                return NotFound(ConfigurationResources.OperationNotFound);
            }
        }

        /// <summary>
        /// Obtention du nombre de modifications d'entités par l'utilisateur timonnier actuel par type d'entité.
        /// </summary>
        /// <returns>Les modifications.</returns>
        [HttpGet("getCurrentUserModificationsStats")]
        public Task<UserModificationStats> GetCurrentUserModificationsStats()
        {
            // The call is synchronous; wrapping it keeps the endpoint signature task-based without
            // adding real asynchrony.
            return Task.FromResult(configurationVersionService.GetUserModificationStats());
        }
    }

    /// <summary>
    /// Class WebServiceValidationHelper.
    /// </summary>
    public static class WebServiceValidationHelper
    {
        /// <summary>
        /// Checks that <paramref name="value" /> is not <c>null</c>.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">If <paramref name="value" /> is null.</exception>
        /// <param name="value">The value.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        public static void IsNotNull(object value, string parameterName)
        {
            switch (value)
            {
                case null:
                {
                    // The message is passed as the parameter-name argument of
                    // ArgumentNullException, so it appears in ParamName.
                    throw new ArgumentNullException($"The specified parameter '{parameterName}' is null.");
                }
            }
        }

        /// <summary>
        /// Parses the guid identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <returns>Guid.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="id" /> est <see langword="null" />.</exception>
        /// <exception cref="ArgumentException"><paramref name="id" /> est not guid.</exception>
        public static Guid ParseGuidId(string id, string parameterName)
        {
            if (id == null)
            {
                // Null and unparsable input give distinct exception types so callers can tell a
                // missing id from a malformed one.
                throw new ArgumentNullException(parameterName);
            }

            Guid result;
            if (!Guid.TryParse(id, out result))
            {
                // Any string Guid.TryParse rejects lands here, including the empty string.
                throw new ArgumentException(parameterName);
            }

            return result;
        }
    }
}
