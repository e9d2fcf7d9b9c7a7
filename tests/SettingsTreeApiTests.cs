/*
 * Covers client settings, the configuration tree, the public configuration API and formula
 * parsing, each test on its own host scope. Some hosts get extra configuration keys or services.
 * Tree and public API controllers are obtained through Resolve, which attaches an HTTP context
 * carrying a role claim, because the tree's roots depend on that role. Seed creates a version,
 * builds a small hierarchy through CreateEntityAsync, then edits it through the repository to add
 * a reference, an attached entity and an embedded series. It returns all the ids in a Data record.
 * Tree results are parsed back from their serialized JSON, so assertions use the property names
 * clients receive.
 */
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Claims;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Metadata;
using FendaVia.Em2s.Sample;
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Configuration.Host;
using Lordetro.Em2s.Configuration.Services;
using Lordetro.Em2s.Configuration.Services.ConfigurationTree;
using Lordetro.Em2s.Configuration.Services.PublicConfiguration;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace Lordetro.Em2s.Configuration.Tests;

/// <summary>
/// Client settings (ConfigurationSettings), configuration tree (tree/ routes), public configuration API
/// (api/public.configuration/) and formula parsing (calculator/parse).
/// </summary>
public class SettingsTreeApiTests
{
    /// <summary>
    /// Prefix that the sample type names are appended to in order to form their data contract
    /// names.
    /// </summary>
    private const string Sample = "http://schemas.fendavia.com/em2s/sample/1.0.0/";
    private const string ScalarTimeSeriesContract = "http://schemas.fendavia.com/em2s/1.0.0/ScalarTimeSeries";

    [Fact]
    public async Task SettingsCarryMetadataFormsRulesMassEditAndFlags()
    {
        // This configuration key is what makes IsMultiUserEnabled true in the last assertion.
        using var host = new TestScope(TestHost.Build(new Dictionary<string, string?> { ["MultiUserConfiguration:Enabled"] = "true" }));

        var settings = await host.Get<ConfigurationSettingsController>().GetSettings();

        // The settings also carry metadata for types outside the sample module.
        Assert.Contains(settings.MetaData.OfType<ClientTypeMetadataBase>(), t => t.TypeName == "http://schemas.vendor.example/configuration/1.0.0/AssetConnector");
        var site = Assert.Single(settings.MetaData.OfType<ClientTypeMetadataBase>(), t => t.TypeName == Sample + "SampleSite");
        Assert.Contains(site.Members, m => m.Name == "code");
        var form = Assert.Single(settings.FormMetada, f => f.TypeName == Sample + "SampleSite");
        Assert.Contains(form.Items.OfType<ClientFormMetadataField>(), f => f.Name == "code" && f.IsRequired);
        Assert.Contains(form.Items.OfType<ClientFormMetadataField>(), f => f.Name == "flow" && f.IsReadonly);
        var rule = Assert.Single(settings.FormHierarchyMetadata);
        // The site's single hierarchy rule lists the allowed child types in this exact order.
        Assert.Equal([Sample + "SampleSite", Sample + "SampleStation", Sample + "SamplePipe", ScalarTimeSeriesContract], rule.AllowedChildrenTypes);
        Assert.Contains(settings.MassEditionConfiguration.ColumnConverters, c => c.TypeName.EndsWith("NoneDataConnectorSource", StringComparison.Ordinal));
        // Nothing registers drop-down list types, so the list is empty rather than null.
        Assert.Empty(settings.DropDownListTypes);
        Assert.False(settings.IsReadOnly);
        Assert.True(settings.IsMultiUserEnabled);
    }

    [Fact]
    public async Task SettingsKeepTheDropdownFlagOfTabFieldsAndOneViewPerRowConverter()
    {
        // One class is registered for both builder interfaces, so it contributes a form and
        // mass-edit views.
        using var host = new TestScope(TestHost.Build(configure: services => services
            .AddSingleton<IFormMetadataBuilder, StationBuilders>()
            .AddSingleton<IMassEditTableMetadataBuilder, StationBuilders>()));

        var settings = await host.Get<ConfigurationSettingsController>().GetSettings();

        // The tab added by StationBuilders is the station form's only tab, and it holds a single
        // field.
        var tab = Assert.IsType<ClientFormMetadataTabItem>(Assert.Single(Assert.Single(settings.FormMetada, f => f.TypeName == Sample + "SampleStation").Tabs));
        Assert.True(Assert.IsType<ClientFormMetadataField>(Assert.Single(tab.Items)).IsDropdownList);
        // AddView is called twice with identical arguments, yet only one station view results.
        Assert.Single(settings.MassEditionConfiguration.Views["entity"], v => v.TypeName == Sample + "SampleStation");
    }

    [Theory]
    [InlineData("AccessConfiguratorInReadOnlyMode", "AccessConfiguratorInEdition", false)]
    [InlineData("AccessConfiguratorInReadOnlyMode", "", true)]
    [InlineData("", "AccessConfiguratorInEdition", true)]
    public async Task SettingsAreReadOnlyUnlessBothGrantsAreHeld(string first, string second, bool readOnly)
    {
        // Grants come from indexed configuration keys. An empty string in either slot leaves that
        // grant missing.
        using var host = new TestScope(TestHost.Build(new Dictionary<string, string?> { ["Em2s:LocalUser:Grants:0"] = first, ["Em2s:LocalUser:Grants:1"] = second }));

        var settings = await host.Get<ConfigurationSettingsController>().GetSettings();

        Assert.Equal(readOnly, settings.IsReadOnly);
    }

    /// <summary>
    /// The configurator role opens the "Sites" root, and the Viewer role opens none.
    /// </summary>
    [Theory]
    [InlineData("configurator", new[] { "Sites" })]
    [InlineData("Viewer", new string[0])]
    public void RootsAreThoseTheUserRolesOpen(string role, string[] roots)
    {
        using var host = new TestScope(TestHost.Build());

        var nodes = Nodes(Resolve<ConfigurationTreeController>(host, role).GetRootNodes());

        Assert.Equal(roots, nodes.Select(n => (string)n["name"]!));
    }

    [Fact]
    public async Task ChildNodesShowFoldersChildrenReferencedAttachedAndEmbeddedEntities()
    {
        using var host = new TestScope(TestHost.Build());
        var data = await Seed(host);
        var tree = Resolve<ConfigurationTreeController>(host);

        // Children of Sub, and separately the children of Emb, keeping only Emb's entity nodes.
        var nodes = Nodes(tree.GetEntityNodes(new EntityNodeQuery { ParentId = data.Sub }));
        var embedded = Assert.Single(Nodes(tree.GetEntityNodes(new EntityNodeQuery { ParentId = data.Emb })), n => (string)n["kind"]! == "Entity");

        // The two Flow entries are Sub's own series and the referenced North series. Gate is a
        // direct child, and Loose is attached.
        Assert.Equal(["Pipes", "Flow", "Flow", "Gate", "Loose"], nodes.Select(n => (string)n["displayName"]!));
        // Main is not listed at this level; it sits inside the Pipes folder.
        Assert.Equal(["Main"], nodes[0]["children"]!.Select(c => (string)c["name"]!));
        var reference = Assert.Single(nodes, n => (Guid)n["id"]! == data.NorthFlow);
        // The referenced series shows an external-link icon and its full path, and it cannot be
        // deleted from here.
        Assert.Equal(("fa fa-external-link-alt", "North/Flow", false), ((string)reference["iconCssClass"]!, (string)reference["fullName"]!, (bool)reference["canBeDeleted"]!));
        // Sub's own series can be deleted, but the attached Loose station cannot.
        Assert.True((bool)nodes.Single(n => (Guid)n["id"]! == data.SubFlow)["canBeDeleted"]!);
        Assert.False((bool)nodes.Single(n => (Guid)n["id"]! == data.Loose)["canBeDeleted"]!);
        // The embedded series is named "Flow" and is owned by Emb.
        Assert.Equal(("Flow", data.Emb, false), ((string)embedded["name"]!, (Guid)embedded["ownerId"]!, (bool)embedded["canBeDeleted"]!));
    }

    [Fact]
    public async Task ChildNodesLeaveOutAReferencedSeriesThatIsNoLongerStored()
    {
        using var host = new TestScope(TestHost.Build());
        var data = await Seed(host);
        // Deletes North's series directly in the current version, leaving Sub's reference pointing
        // at an entity that is no longer stored.
        using (var repository = host.Get<IConfigurationRepositoriesFactory>().CreateConfigurationRepositoryFromCurrentVersion())
        {
            repository.Delete(data.NorthFlow);
            repository.SaveChanges();
        }

        var nodes = Nodes(Resolve<ConfigurationTreeController>(host).GetEntityNodes(new EntityNodeQuery { ParentId = data.Sub }));

        // Only Sub's own Flow entry remains.
        Assert.Equal(["Pipes", "Flow", "Gate", "Loose"], nodes.Select(n => (string)n["displayName"]!));
        Assert.DoesNotContain(nodes, n => (Guid)n["id"]! == data.NorthFlow);
    }

    /// <summary>
    /// Under Sub, a pipe filter puts Main in the Pipes folder, while a station filter still shows
    /// the folder but leaves it empty. At the root there is no parent rule, so no folder appears.
    /// </summary>
    [Theory]
    [InlineData(true, "SamplePipe", new[] { "Pipes", "Flow", "Loose" }, new[] { "Main" })]
    [InlineData(true, "SampleStation", new[] { "Pipes", "Flow", "Gate", "Loose" }, new string[0])]
    [InlineData(false, null, new[] { "Flow", "Loose", "North" }, new string[0])]
    public async Task FoldersComeOnlyFromTheParentsHierarchyRule(bool underSub, string? type, string[] level, string[] inFolders)
    {
        using var host = new TestScope(TestHost.Build());
        var data = await Seed(host);

        // A null ParentId asks for the root level, and null EntityTypes means no type filter.
        var nodes = Nodes(Resolve<ConfigurationTreeController>(host).GetEntityNodes(
            new EntityNodeQuery { ParentId = underSub ? data.Sub : null, EntityTypes = type is null ? null : [Sample + type] }));

        Assert.Equal(level, nodes.Select(n => (string)n["displayName"]!));
        Assert.Equal(inFolders, nodes.Where(n => (string)n["kind"]! == "EntityContainer").SelectMany(f => f["children"]!).Select(c => (string)c["name"]!));
    }

    [Fact]
    public async Task ChildNodesOfAnUnknownTypeAreRefused()
    {
        using var host = new TestScope(TestHost.Build());

        // An unknown type name throws ArgumentException, and the message names the type.
        var error = Assert.Throws<ArgumentException>(() => Resolve<ConfigurationTreeController>(host).GetEntityNodes(new EntityNodeQuery { EntityTypes = [Sample + "Nothing"] }));

        Assert.Contains(Sample + "Nothing", error.Message, StringComparison.Ordinal);
    }

    /// <summary>
    /// No attribute searches names, so "Gat" finds Gate. "subx" finds the "SUBX" mnemonic, so that
    /// search ignores case. The Id case searches with the pipe's id.
    /// </summary>
    [Theory]
    [InlineData(null, "Gat", "Gate")]
    [InlineData("Description", "downstream", "Sub")]
    [InlineData("Mnemonic", "subx", "Sub")]
    [InlineData("Id", "", "Main")]
    public async Task FindSearchesTheGivenAttribute(string? attribute, string keywords, string found)
    {
        using var host = new TestScope(TestHost.Build());
        var data = await Seed(host);
        // For the Id case the keywords are replaced by the pipe's id string.
        var query = new FindEntityQuery { Keywords = attribute == "Id" ? data.Pipe.ToString() : keywords, Attributes = attribute is null ? null : [attribute] };

        var nodes = Nodes(Resolve<ConfigurationTreeController>(host).FindEntityNodes(query));

        Assert.Equal([found], nodes.Select(n => (string)n["name"]!));
    }

    [Fact]
    public async Task TypeNamesListTheConcreteEntityTypes()
    {
        using var host = new TestScope(TestHost.Build());

        var names = await Resolve<PublicConfigurationController>(host).GetTypeNames();

        var site = Assert.Single(names, n => n.Name == "SampleSite");
        // DisplayName is cast to string so it can be compared with the expected text.
        Assert.Equal(("FendaVia.Em2s.Sample.SampleSite", "FendaVia.Em2s.Sample.SampleSite, Stubs", "Site"), (site.FullName, site.AssemblyQualifiedName, (string)site.DisplayName));
        Assert.Contains(names, n => n.Name == "ScalarTimeSeries");
        // Base classes and generic type names, recognisable by a backtick, are left out.
        Assert.DoesNotContain(names, n => n.Name is "EntityBase" or "TimeSeriesBase" || n.Name.Contains('`'));
    }

    [Fact]
    public async Task CreateEntityAddsEntitiesUnderTheirParent()
    {
        using var host = new TestScope(TestHost.Build());
        var data = await Seed(host);

        // Flow sits under Sub even though Seed never created it: creating a site through the API
        // also creates its series.
        var children = host.Get<IEntityRepository>().GetEntities(new EntityQuery { ParentId = data.Sub });

        Assert.Equal(["Flow", "Gate", "Main"], children.Select(c => c.Entity.Name));
        Assert.IsType<SamplePipe>(children.Single(c => c.Entity.Id == data.Pipe).Entity);
    }

    [Theory]
    [InlineData("SampleStation", typeof(SampleStation))]
    [InlineData("fendavia.em2s.sample.SampleSite", typeof(SampleSite))]
    [InlineData("FendaVia.Em2s.Sample.SampleSite, Stubs", typeof(SampleSite))]
    public async Task CreateEntityFindsTheTypeBySimpleFullOrAssemblyQualifiedName(string typeName, Type created)
    {
        // The extra SampleSite type is registered, and as in Seed a version is created before any
        // entity.
        using var host = new TestScope(BuildWithOtherSite());
        host.Get<VersionsController>().CreateNewVersion("v1");

        var result = await Resolve<PublicConfigurationController>(host).CreateEntityAsync(typeName, "New");

        // On success the result is an OkObjectResult whose value is the new entity's id.
        var id = (Guid)Assert.IsType<OkObjectResult>(result.Result).Value!;
        Assert.IsType(created, host.Get<IEntityRepository>().GetEntities(new EntityQuery { EntityId = id }).Single().Entity);
    }

    /// <summary>
    /// Each case triggers exactly one error code. The bare name "SampleSite" is ambiguous on this
    /// host because of OtherModule.SampleSite. "unlisted" is a stored entity whose type the
    /// metadata does not know.
    /// </summary>
    [Theory]
    [InlineData("", "A", "none", PublicConfigurationApiErrorCode.EntityTypeMissing)]
    [InlineData("SampleSite", "A", "none", PublicConfigurationApiErrorCode.EntityTypeNameCollision)]
    [InlineData("Nothing", "A", "none", PublicConfigurationApiErrorCode.EntityTypeNotFound)]
    [InlineData("SampleStation", "", "none", PublicConfigurationApiErrorCode.EntityNameMissing)]
    [InlineData("SampleStation", "A", "unknown", PublicConfigurationApiErrorCode.ParentNotFound)]
    [InlineData("SampleStation", "A", "unlisted", PublicConfigurationApiErrorCode.ParentTypeNotFound)]
    [InlineData("SampleStation", "A", "station", PublicConfigurationApiErrorCode.InvalidParent)]
    public async Task CreateEntityReportsEachMistake(string typeName, string name, string parent, string code)
    {
        using var host = new TestScope(BuildWithOtherSite());
        // Seed uses full names for sites, so it still works on this host where the simple name
        // collides.
        var data = await Seed(host);
        var unlisted = new Unlisted { Id = Guid.NewGuid(), Name = "Unlisted" };
        host.Get<IEntityRepository>().SaveEntities([unlisted]);
        // Maps the parent label to an id: a fresh Guid, the Unlisted entity, the Gate station, or
        // no parent.
        Guid? parentId = parent switch { "unknown" => Guid.NewGuid(), "unlisted" => unlisted.Id, "station" => data.Station, _ => null };

        var result = await Resolve<PublicConfigurationController>(host).CreateEntityAsync(typeName, name, parentId);

        AssertProblem(result.Result, code);
    }

    [Fact]
    public async Task DeleteEntityRemovesTheEntityWithItsDescendants()
    {
        using var host = new TestScope(TestHost.Build());
        var data = await Seed(host);

        // Deleting North also removes its descendants: Sub, Emb, Gate, Main and their series.
        var result = await Resolve<PublicConfigurationController>(host).DeleteEntityAsync(data.North);

        Assert.IsType<OkResult>(result);
        var left = host.Get<IEntityRepository>().GetEntitiesFromRepository(new EntityCriteria { Types = { typeof(EntityBase) } });
        // Quantity entities are excluded before comparing, so only Loose, which has no parent,
        // remains.
        Assert.Equal([data.Loose], left.Where(e => e is not Quantity).Select(e => e.Id));
    }

    [Theory]
    [InlineData("empty", PublicConfigurationApiErrorCode.InvalidEntityId)]
    [InlineData("unknown", PublicConfigurationApiErrorCode.EntityNotFound)]
    [InlineData("referenced", PublicConfigurationApiErrorCode.DependentEntitiesPreventDeletion)]
    public async Task DeleteEntityReportsEachMistake(string target, string code)
    {
        using var host = new TestScope(TestHost.Build());
        var data = await Seed(host);
        // "referenced" targets North's series, which Sub's Flow refers to.
        var id = target switch { "empty" => Guid.Empty, "unknown" => Guid.NewGuid(), _ => data.NorthFlow };

        var result = await Resolve<PublicConfigurationController>(host).DeleteEntityAsync(id);

        AssertProblem(result, code);
        // The entity should still exist only when deletion was refused because of the reference.
        // The other two ids match nothing.
        Assert.Equal(target == "referenced", host.Get<IEntityRepository>().GetEntities(new EntityQuery { EntityId = id }).Length == 1);
    }

    /// <summary>
    /// A bracketed argument is reported without its brackets. An unbalanced parenthesis yields no
    /// arguments and at least one error.
    /// </summary>
    [Theory]
    [InlineData("flow * 2 + [level]", true, new[] { "flow", "level" })]
    [InlineData("flow * (2 +", false, new string[0])]
    public void ParseGivesArgumentsValidityAndErrors(string expression, bool valid, string[] arguments)
    {
        using var host = new TestScope(TestHost.Build());

        var result = host.Get<MathematicalExpressionCalculatorController>()
            .Parse(new MathematicalExpressionParseQuery { Expression = expression });

        Assert.Equal(valid, result.IsValid);
        Assert.Equal(arguments, result.Arguments);
        Assert.Equal(valid, result.Errors.Count == 0);
    }

    /// <summary>
    /// The action result's serialized content is parsed into a JArray so nodes are read by their
    /// JSON property names.
    /// </summary>
    private static JArray Nodes(ActionResult<IEnumerable<Services.ConfigurationTree.Serialization.TreeNodeDto>> result)
        => JArray.Parse(TestHost.Content(result));

    private static void AssertProblem(IActionResult? result, string code)
    {
        // The problem must be ValidationProblemDetails inside an ObjectResult, and its only error
        // key must be the expected code.
        var problem = Assert.IsType<ValidationProblemDetails>(Assert.IsAssignableFrom<ObjectResult>(result).Value);
        Assert.Equal([code], problem.Errors.Keys);
    }

    /// <summary>
    /// Defaults to the configurator role, which the tree tests need to see the Sites root.
    /// </summary>
    private static T Resolve<T>(TestScope host, string role = SampleConfigurationTreeServiceBuilder.ConfiguratorRole)
        where T : ControllerBase
    {
        var controller = host.Get<T>();
        // The identity is given an authentication type, which makes it count as authenticated.
        var user = new ClaimsPrincipal(new ClaimsIdentity([new Claim(ClaimTypes.Role, role)], "test"));
        // RequestServices is set to the host's services, so the controller's request context
        // resolves from the same scope.
        controller.ControllerContext = new ControllerContext { HttpContext = new DefaultHttpContext { RequestServices = host.Services, User = user } };
        return controller;
    }

    /// <summary>
    /// The host's provider, plus another module's entity type that shares the simple name SampleSite.
    /// </summary>
    private static ServiceProvider BuildWithOtherSite()
        => TestHost.Build(configure: services => services.AddSingleton(new ModelTypeRegistration(typeof(OtherModule.SampleSite))));

    /// <summary>
    /// North (site) holds Sub (site) and Emb (site with an embedded flow); Sub holds Gate (station) and Main (pipe),
    /// references North's flow and has Loose (top-level station) attached; all made through createEntity but Emb.
    /// </summary>
    private static async Task<Data> Seed(TestScope host)
    {
        // A version is created first; all later entity operations in the test run against it.
        host.Get<VersionsController>().CreateNewVersion("v1");
        var api = Resolve<PublicConfigurationController>(host);
        // Any creation that does not return an OkObjectResult fails the test at this point.
        async Task<Guid> Create(string type, string name, Guid? parent)
            => (Guid)Assert.IsType<OkObjectResult>((await api.CreateEntityAsync(type, name, parent)).Result).Value!;
        // Sites are created by full type name; the simple name would collide on hosts built with
        // BuildWithOtherSite.
        var north = await Create("FendaVia.Em2s.Sample.SampleSite", "North", null);
        var sub = await Create("FendaVia.Em2s.Sample.SampleSite", "Sub", north);
        var station = await Create("SampleStation", "Gate", sub);
        var pipe = await Create("SamplePipe", "Main", sub);
        var loose = await Create("SampleStation", "Loose", null);

        var repository = host.Get<IEntityRepository>();
        var all = repository.GetEntitiesFromRepository(new EntityCriteria { Types = { typeof(EntityBase) } });
        // North's series was not created by Seed. It is the series that came with creating North.
        var northFlow = (ScalarTimeSeries)all.Single(e => e is ScalarTimeSeries && e.ParentId == north);
        var subSite = (SampleSite)all.Single(e => e.Id == sub);
        (subSite.Code, subSite.Description, subSite.Mnemonic) = ("S1", "downstream", "SUBX");
        // Sub's own series id is captured before its Flow property is pointed at North's series.
        var subFlow = FlowReference(subSite).Id!.Value;
        subSite.Flow = northFlow;
        // Attaches Loose to Sub without making Loose a child.
        var mapping = new AttachedEntityMapping { Id = Guid.NewGuid(), Name = "attach" };
        (mapping.OwnerEntityReference.Id, mapping.AttachedEntityReference.Id) = (sub, loose);
        // Emb is built directly rather than through the API so its series can be marked as
        // embedded before saving.
        var emb = new SampleSite { Id = Guid.NewGuid(), Name = "Emb", Code = "E1", ParentId = north };
        var embeddedFlow = FlowReference(emb);
        embeddedFlow.IsEmbedded = true;
        embeddedFlow.Instance = new ScalarTimeSeries { Id = Guid.NewGuid(), Name = "inner" };
        // The three entities are saved in one call, and none may come back with validation errors.
        var saved = repository.SaveEntities([subSite, mapping, emb]);
        Assert.All(saved, s => Assert.False(s.ValidationResults.HasErrors));
        return new Data(north, northFlow.Id, sub, subFlow, station, pipe, loose, emb.Id);
    }

    /// <summary>
    /// FlowReference is a non-public instance property. If it were missing, GetProperty would
    /// return null and the call would throw.
    /// </summary>
    private static EntityReference FlowReference(SampleSite site)
        => (EntityReference)typeof(SampleSite).GetProperty("FlowReference", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(site)!;

    private sealed record Data(Guid North, Guid NorthFlow, Guid Sub, Guid SubFlow, Guid Station, Guid Pipe, Guid Loose, Guid Emb);

    /// <summary>
    /// A station form with a tab holding a drop-down field, and a station view asked for twice with a mixed-case
    /// row converter name.
    /// </summary>
    public sealed class StationBuilders : IFormMetadataBuilder, IMassEditTableMetadataBuilder
    {
        /// <summary>
        /// Adds a "Main" tab holding a Name field marked as a drop-down to the station form, while
        /// all other fields stay included.
        /// </summary>
        public void Configure(IFormMetadataService service)
        {
            var tab = new FormMetadataTab("Main");
            tab.Items.Add(new FormMetadataField("Name", typeof(string).FullName) { IsDropdownList = true });
            service.ForType<SampleStation>(AllFieldsBehavior.Include).FormMetadata.Items.Add(tab);
        }

        public void Configure(IMassEditionBuilderContext service)
        {
            // The same station view is added twice with the same row converter name.
            service.AddView<SampleStation>(MassEditViewType.Entity, null, rowConverterName: "StationRows");
            service.AddView<SampleStation>(MassEditViewType.Entity, null, rowConverterName: "StationRows");
        }
    }

    /// <summary>
    /// An entity type the model metadata does not know.
    /// </summary>
    public sealed class Unlisted : EntityBase;

    /// <summary>
    /// Another module, whose entity type shares the simple name SampleSite.
    /// </summary>
    public static class OtherModule
    {
        /// <summary>
        /// The other module's site.
        /// </summary>
        [DataContract(Name = "SampleSite", Namespace = "http://schemas.example/other/1.0.0")]
        public sealed class SampleSite : EntityBase;
    }
}
