/*
 * Serves the configurator client its settings in one GET request. It gathers type, form,
 * hierarchy, drop-down and mass-edit metadata from the two metadata services. It then checks two
 * permissions to decide whether the client is read-only, and reports whether multi-user mode is
 * enabled from the injected options.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.BuildingBlocks.Modularity;
using Lordetro.Em2s.Configuration.Common;
using static Microsoft.AspNetCore.Http.StatusCodes;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// The [controller] token resolves to ConfigurationSettings. Callers need the read-only
/// configurator grant to reach any action.
/// </summary>
[ApiController]
[Route("api/em2s.configuration/[controller]")]
[ApiExplorerSettings(GroupName = ConfigurationApiGroupNames.DefaultV1)]
[Grant(EmProfileGrant.AccessConfiguratorInReadOnlyMode)]
public class ConfigurationSettingsController : ControllerBase
{
    private readonly ILogger<ConfigurationSettingsController> logger;
    private readonly MultiUserConfigurationOptions multiUserOptions;

    private readonly IMetadataControllerService metadataService;
    private readonly IMassEditionMetadataControllerService massEditionMetadataService;
    private readonly IAuthorizationChecker authorizationChecker;
    private readonly Em2sEntitiesJsonSerializer serializer;

    public ConfigurationSettingsController(ILogger<ConfigurationSettingsController> logger, MultiUserConfigurationOptions multiUserOptions, IMetadataControllerService metadataService, IMassEditionMetadataControllerService massEditionMetadataService, IAuthorizationChecker authorizationChecker, Em2sEntitiesJsonSerializer serializer)
    {
        this.logger = logger;
        this.multiUserOptions = multiUserOptions;
        this.metadataService = metadataService;
        this.massEditionMetadataService = massEditionMetadataService;
        this.authorizationChecker = authorizationChecker;
        this.serializer = serializer;
    }

    /// <summary>
    /// The metadata calls are synchronous, and only the permission checks are awaited.
    /// </summary>
    [HttpGet]
    [ProducesResponseType(typeof(ConfigurationSettings), Status200OK)]
    public async Task<ConfigurationSettings> GetSettings()
    {
        ClientObjectType[] metadata = metadataService.GetMetadata();

        var formConfiguration = metadataService.GetFormMetadata();

        var formHierarchy = metadataService.GetHierarchyRules();

        var dropDownListTypes = metadataService.GetDropDownListTypes();

        var tableConfiguration = massEditionMetadataService.GetMassEditionTableMetadata();

        // Both grants are checked independently, even though the class-level Grant already
        // requires the read-only one.
        bool accessConfigurator = await authorizationChecker.IsGrantedAsync(PlatformApplicationPermissions.AccessConfiguratorInReadOnlyMode).ConfigureAwait(false);
        bool canEditInConfigurator = await authorizationChecker.IsGrantedAsync(PlatformApplicationPermissions.AccessConfiguratorInEdition).ConfigureAwait(false);

        // IsReadOnly is false only when both permissions are granted. For example, with read-only
        // access granted but edition denied, !(true && false) makes IsReadOnly true.
        return new()
        {
            IsReadOnly = !(accessConfigurator && canEditInConfigurator),
            FormHierarchyMetadata = formHierarchy,
            DropDownListTypes = dropDownListTypes,
            FormMetada = formConfiguration,
            MetaData = metadata,
            MassEditionConfiguration = tableConfiguration,
            IsMultiUserEnabled = multiUserOptions.Enabled
        };
    }
}
