using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;

using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.BuildingBlocks;
using Lordetro.Em2s.Configuration.Services.BulkEdition.Models;


namespace Lordetro.Em2s.Configuration.Services.BulkEdition;

/// <summary>
/// Controller dédié au Bulk Edition des séries temporelles.
/// </summary>
[ApiController]
[Route("api/em2s.configuration/bulk-edition/time-series")]
[ApiExplorerSettings(GroupName = ConfigurationApiGroupNames.DefaultV1)]
[ServiceFilter(typeof(LicenseCheckerFilter))]
public class BulkEditionTimeSeriesController : ControllerBase
{
    #region Attributes
    /// <summary>
    /// Assigned only in the constructor; every endpoint delegates to it.
    /// </summary>
    private BulkEditionTimeSeriesControllerService service;
    #endregion Attributes

    #region Constructors
    /// <summary>
    /// The service comes from dependency injection, so it must be registered in the container for
    /// this controller to be created.
    /// </summary>
    public BulkEditionTimeSeriesController(BulkEditionTimeSeriesControllerService controllerService)
    {
        service = controllerService;
    }
    #endregion Constructors

    #region HTTP Methods
    /// <summary>
    /// Récupération des métadonnées du bulk edition.
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns>Les métadonnées du bulk edition.</returns>
    [HttpPost("metadata")]
    [Grant(EmProfileGrant.AccessConfiguratorInReadOnlyMode)]
    public Task<BulkEditionTimeSeriesMetadataResponse> GetMetadataAsync(CancellationToken cancellationToken)
    {
        // Metadata is fetched with POST rather than GET, so clients must post to this route. The
        // read-only grant is enough to call it.
        return service.GetMetadataAsync(cancellationToken);
    }

    /// <summary>
    /// Récupération des données sous forme exploitable par le tableur.
    /// </summary>
    /// <param name="query">Requête de recherche des données.</param>
    /// <param name="cancellationToken"></param>
    /// <returns>Les données trouvées.</returns>
    [HttpPost("query")]
    [Grant(EmProfileGrant.AccessConfiguratorInReadOnlyMode)]
    public Task<BulkEditionTimeSeriesFindResponse> FindAsync([FromBody] BulkEditionTimeSeriesFindRequest query, CancellationToken cancellationToken)
    {
        return service.FindAsync(query, cancellationToken);
    }

    /// <summary>
    /// Enregistrement des données en provenance d'un tableur.
    /// </summary>
    /// <param name="request">Données à enregistrer.</param>
    /// <param name="cancellationToken"></param>
    /// <returns>Le résultat de l'enregistrement.</returns>
    [HttpPost("save")]
    [Grant(EmProfileGrant.AccessConfiguratorInEdition)]
    public Task<BulkEditionTimeSeriesSaveResponse> SaveAsync(BulkEditionTimeSeriesSaveRequest request, CancellationToken cancellationToken)
    {
        // Without [FromBody], [ApiController] still binds this complex type from the request body.
        // Saving needs the edition grant, whereas the metadata and query endpoints accept
        // read-only access. Like every action here, it also runs the class-level licence filter
        // first.
        return service.SaveAsync(request, cancellationToken);
    }

    #endregion HTTP Methods

}
