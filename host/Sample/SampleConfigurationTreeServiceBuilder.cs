// Stand-in for the platform's other modules: the sample model's hierarchy rules, icon classes and tree root.
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Configuration.Services.ConfigurationTree;
using Lordetro.Em2s.Configuration.Services.ConfigurationTree.Abstraction;

namespace FendaVia.Em2s.Sample;

/// <summary>
/// Sites hold sites, stations, pipes (in a "Pipes" folder) and their time series. Each sample type gets an
/// icon class, and the tree gets a "Sites" root listing the sites, open to the
/// <see cref="ConfiguratorRole"/> role.
/// </summary>
public sealed class SampleConfigurationTreeServiceBuilder : IConfigurationTreeServiceBuilder
{
    /// <summary>
    /// The id of the "Sites" root node (fixed, so clients can address it across restarts).
    /// </summary>
    public static readonly Guid SitesRootNodeId = new("5a3c1f0e-6d2b-4c8e-9f71-2b0d7e4a9c11");

    /// <summary>
    /// The role the "Sites" root requires (the local user's role in host/appsettings.json, Em2s:LocalUser:Roles).
    /// </summary>
    public const string ConfiguratorRole = "Configurator";

    /// <inheritdoc />
    public void Configure(IConfigurationTreeService configurationTreeService)
    {
        ArgumentNullException.ThrowIfNull(configurationTreeService);

        configurationTreeService.HierarchyForType<SampleSite>()
            .AddChildInHierarchy<SampleSite>()
            .AddChildInHierarchy<SampleStation>()
            .AddChildInHierarchyAsFolder<SamplePipe>(LocalizableString.FromString("Pipes"))
            .AddChildInHierarchy<ScalarTimeSeries>();

        configurationTreeService.RegisterIconCssClass<SampleSite>("fa fa-industry");
        configurationTreeService.RegisterIconCssClass<SampleStation>("fa fa-map-marker");
        configurationTreeService.RegisterIconCssClass<SamplePipe>("fa fa-grip-lines");

        configurationTreeService.AddNode(new EntityContainerNodeBuilder()
            .WithId(SitesRootNodeId)
            .WithName("Sites")
            .WithEntityType(typeof(SampleSite))
            .WithIconCssClass("fa fa-industry")
            .WithLoadOnDemandChildren(true)
            .WithAccessRequiredRoles(ConfiguratorRole)
            .Build());
    }
}
