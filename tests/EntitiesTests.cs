/*
 * Runs the entity endpoints end to end against a host built by TestHost. Each test starts a fresh
 * Host, often seeds a five-entity tree, calls an EntitiesController or MassEditEntitiesController
 * action, and parses the JSON result back through Rows or Names. The Json, Entity, Site, Station
 * and Pipe helpers build request bodies by string interpolation, so the test knows every id and
 * parent before the save. Host carries the multi-user and stateless flags. It can also replace the
 * repositories factory with a DeleteRecorder proxy, which appends every deleted id to a shared
 * list in call order. Several tests key rows by entity name, so those names must be unique within
 * the seeded data.
 */
using System.Configuration;
using System.Reflection;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Metadata;
using FendaVia.Em2s.Configuration.TimeSeries;
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Configuration.Common;
using Lordetro.Em2s.Configuration.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace Lordetro.Em2s.Configuration.Tests;

/// <summary>
/// Entities endpoints (entities/ and mass-edit-entities/) through the controllers as the host joins them, on a tree
/// R (site) { A (station) { A1 (station) }, P (pipe from A) } and O (top-level pipe from A1).
/// </summary>
public class EntitiesTests
{
    /// <summary>
    /// Data contract namespace prefix. A full contract name is Ns plus the type name, as used in
    /// DataContractFullNames, in the "$type" that Entity writes, and in Bundle's contract.
    /// </summary>
    private const string Ns = "http://schemas.fendavia.com/em2s/sample/1.0.0/";

    [Fact]
    public void QueryFiltersByTypeParentReferenceAndPropertyWithValidationResults()
    {
        using var host = Host.Start();
        var t = host.Seed();
        var c = host.Entities;

        // ParentId gives only direct children: A and P sit under R, while A1 sits under A and is
        // not listed.
        Assert.Equal(new[] { "A", "P" }, Names(c.GetEntities(new EntityQuery { ParentId = t.R }, false, false)));
        // A1 has A as its parent but is not returned, so the parent link alone does not count as a
        // reference here; only P, through previousEntities, matches.
        Assert.Equal(new[] { "P" }, Names(c.GetEntities(new EntityQuery { ReferenceId = t.A }, false, true)));
        // The contains operator lets the value "R" match the seeded code "R1", and the query is
        // also restricted to the site contract.
        var byCode = new EntityQuery { DataContractFullNames = new[] { Ns + "SampleSite" }, Properties = new[] { new EntityQueryProperty { Name = "Code", Value = "R", UseContainsOperator = true } } };
        Assert.Equal(new[] { "R" }, Names(c.GetEntities(byCode, false, false)));

        // The mass-edit query returns rows carrying validationResults; both seeded stations are
        // valid.
        var rows = Rows(host.MassEdit.GetEntities(new EntityQuery { DataContractFullNames = new[] { Ns + "SampleStation" } }, true));
        Assert.Equal(new[] { "A", "A1" }, rows.Select(r => (string)r["entity"]!["name"]!));
        Assert.All(rows, r => Assert.False((bool)r["validationResults"]!["hasErrors"]!));
        // An unknown contract name throws instead of giving an empty result.
        Assert.Throws<ArgumentException>(() => c.GetEntities(new EntityQuery { DataContractFullNames = new[] { Ns + "Nothing" } }, false, false));
    }

    [Fact]
    public void CreateSavesAnEntityWithItsRequiredFlowSeriesInTheStandardQuantity()
    {
        using var host = Host.Start();

        // With SaveEntityAfterCreate set, the site is stored and returned with its flow reference
        // already filled.
        var site = JObject.Parse(TestHost.Content(host.Entities.CreateObject(new CreateObjectInfo { DataContractFullName = Ns + "SampleSite", EntityName = "New site", SaveEntityAfterCreate = true })));

        var flowId = (Guid)site["flow"]!["id"]!;
        // The new site's only child is its flow series.
        var flow = Rows(host.Entities.GetEntities(new EntityQuery { ParentId = (Guid)site["id"]! }, false, false)).Single()["entity"]!;
        Assert.Equal(flowId, (Guid)flow["id"]!);
        Assert.Equal("Flow", (string)flow["name"]!);
        // The series' quantity is the standard one that the version holds.
        var quantity = Assert.IsType<Quantity>(host.Read((Guid)flow["quantity"]!["id"]!));
        Assert.Equal(("Flow", "m3/h"), (quantity.Name, quantity.Unit));
        // The second "Flow" entity is the quantity read above, which is stored alongside the site
        // and its series.
        Assert.Equal(new[] { "Flow", "Flow", "New site" }, Names(host.Entities.GetEntities(new EntityQuery(), false, false)).Order());
    }

    [Fact]
    public void CreateWithoutSavingGivesStandardQuantityOrDefaultValuesAndStoresOnlyTheQuantity()
    {
        using var host = Host.Start();

        // Owner contract and member name tell the create call which member the series is for,
        // which selects the Flow quantity.
        var series = JObject.Parse(TestHost.Content(host.MassEdit.CreateObject(new CreateObjectInfo { DataContractFullName = "http://schemas.fendavia.com/em2s/1.0.0/ScalarTimeSeries", OwnerDataContractFullName = Ns + "SampleSite", MemberName = "flow" })));
        // A source created without an owner gets the default value 0.
        var source = JObject.Parse(TestHost.Content(host.Entities.CreateObject(new CreateObjectInfo { DataContractFullName = "http://schemas.fendavia.com/em2s/1.0.0/NoneDataConnectorSource" })));

        Assert.Equal(host.Get<IStandardQuantityService>().GetStandardQuantity("Flow").Id, (Guid)series["quantity"]!["id"]!);
        Assert.Equal(0d, (double)source["defaultValue"]!);
        // Neither created object is stored; the only entity present afterwards is the Flow
        // quantity.
        Assert.Equal(new[] { "Flow" }, Names(host.Entities.GetEntities(new EntityQuery(), false, false)));
        Assert.Throws<ArgumentException>(() => host.Entities.CreateObject(new CreateObjectInfo { DataContractFullName = Ns + "Nothing" }));
    }

    [Fact]
    public void SaveValidatesThroughEntitiesButNotThroughMassEdit()
    {
        using var host = Host.Start();
        var ids = new[] { Guid.NewGuid(), Guid.NewGuid() };
        // A site without a code, with a station under it; the missing code is what fails
        // validation.
        var body = Json(Site(ids[0], "No code", null, null), Station(ids[1], "Station", ids[0]));

        // Both saves store the same two ids, so the count at the end stays 2: the second save
        // updates rather than duplicates.
        var saved = Rows(host.Entities.SaveEntities(body, false));
        var massSaved = Rows(host.MassEdit.SaveEntities(body));

        // Ordered by name, "No code" comes before "Station", so only the first row has errors.
        Assert.Equal(new[] { true, false }, saved.OrderBy(r => (string)r["entity"]!["name"]!).Select(r => (bool)r["validationResults"]!["hasErrors"]!));
        Assert.Contains("Code", saved.Single(r => (string)r["entity"]!["name"]! == "No code")["validationResults"]!["errors"]!.SelectMany(e => e["memberNames"]!).Select(m => (string)m!));
        // The mass-edit save reports no errors for the same invalid body.
        Assert.All(massSaved, r => Assert.False((bool)r["validationResults"]!["hasErrors"]!));
        Assert.Equal(2, Rows(host.Entities.GetEntities(new EntityQuery(), false, false)).Count);
    }

    [Fact]
    public void SaveAddsUnknownIdsAndUpdatesKnownOnes()
    {
        using var host = Host.Start();
        var t = host.Seed();

        // A already exists and is renamed; B has an unknown id and is added under R.
        host.Entities.SaveEntities(Json(Station(t.A, "A renamed", t.R), Station(Guid.NewGuid(), "B", t.R)), false);

        Assert.Equal(new[] { "A renamed", "B", "P" }, Names(host.Entities.GetEntities(new EntityQuery { ParentId = t.R }, false, false)));
        // The five seeded entities plus B.
        Assert.Equal(6, Rows(host.Entities.GetEntities(new EntityQuery(), false, false)).Count);
    }

    [Theory]
    [InlineData(true, true, "applied")]
    [InlineData(true, false, "discarded")]
    [InlineData(false, true, "refused")]
    public void WorkspaceSaveAppliesTheVersionOrDiscardsItInStatelessModeOnly(bool stateless, bool valid, string outcome)
    {
        using var host = Host.Start(stateless: stateless);
        var id = Guid.NewGuid();
        // The valid body uses a station as the parent, which needs no code. The invalid body uses
        // a site without a code.
        var body = Json(valid ? Station(id, "Parent", null) : Site(id, "Parent", null, null), Station(Guid.NewGuid(), "Station", id));

        // The second argument selects the workspace save; Record.Exception captures the throw so
        // the outcome can be checked.
        var error = Record.Exception(() => host.Entities.SaveEntities(body, true));

        var running = host.Get<InstanceController>().GetRunningVersion().GetAwaiter().GetResult();
        var current = host.Get<VersionsController>().GetCurrentVersion();
        // Outside stateless mode a workspace save throws ConfigurationErrorsException, even for a
        // valid body.
        Assert.Equal(outcome == "refused", error is ConfigurationErrorsException);
        // An applied save makes version 1 the running version.
        Assert.Equal(outcome == "applied", running?.Id == 1);
        // A discarded save leaves no current version.
        Assert.Equal(outcome == "discarded", current is null);
        // Only an applied save keeps the two entities; refused and discarded saves store nothing.
        Assert.Equal(outcome == "applied" ? 2 : 0, Rows(host.Entities.GetEntities(new EntityQuery(), false, false)).Count);
    }

    [Fact]
    public void ValidateReportsEachEntityInOrderWithoutSaving()
    {
        using var host = Host.Start();
        var body = Json(Station(Guid.NewGuid(), "Station", null), Site(Guid.NewGuid(), "No code", null, null), Site(Guid.NewGuid(), "Coded", null, "C"));

        // Both controllers must report the same rows, in request order.
        foreach (var rows in new[] { Rows(host.Entities.ValidateEntities(body)), Rows(host.MassEdit.ValidateEntities(body)) })
        {
            Assert.Equal(new[] { "Station", "No code", "Coded" }, rows.Select(r => (string)r["entity"]!["name"]!));
            var codeErrors = rows.Select(r => r["validationResults"]!["errors"]!.Any(e => e["memberNames"]!.Any(m => (string)m! == "Code")));
            Assert.Equal(new[] { false, true, false }, codeErrors);
        }

        // Validation stores nothing.
        Assert.Empty(Rows(host.Entities.GetEntities(new EntityQuery(), false, false)));
    }

    [Fact]
    public void DeleteRemovesTheWholeSubtreeDescendantsFirst()
    {
        // Shared with the DeleteRecorder, which appends ids in the order the repositories delete
        // them.
        var deleted = new List<Guid>();
        using var host = Host.Start(deleted: deleted);
        var t = host.Seed();

        // R is passed twice, yet the recorded list holds exactly four ids, so a repeated id is
        // deleted only once.
        host.Entities.DeleteEntities(new[] { t.R.ToString(), t.R.ToString() });

        // O lies outside R's subtree and survives, even though it references A1.
        Assert.Equal(new[] { "O" }, Names(host.Entities.GetEntities(new EntityQuery(), false, false)));
        // A1 is the deepest entity and goes first. A and P may come in either order, and R goes
        // last.
        Assert.Equal(new[] { t.A1 }, deleted.Take(1));
        Assert.Equal(new[] { t.R }, deleted.Skip(3));
        Assert.Equal(new[] { t.A, t.P }.Order(), deleted.Skip(1).Take(2).Order());
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void MoveSetsTheParentOrMakesEntitiesTopLevelWhenItIsEmpty(bool toTop)
    {
        using var host = Host.Start();
        var t = host.Seed();
        // The top-level case goes through Entities with an empty parent id; the other case goes
        // through MassEdit with R as the parent.
        var controllers = new Func<string, string[], ActionResult>[] { host.Entities.MoveEntities, host.MassEdit.MoveEntities };

        Assert.IsType<OkResult>(controllers[toTop ? 0 : 1](toTop ? string.Empty : t.R.ToString(), new[] { t.A1.ToString(), t.O.ToString() }));

        // A null parent id token casts to a null Guid?, which is how top-level entities appear
        // here.
        var parents = Rows(host.Entities.GetEntities(new EntityQuery(), false, false)).ToDictionary(r => (string)r["entity"]!["name"]!, r => (Guid?)r["entity"]!["parent"]!["id"]);
        Assert.Equal(toTop ? null : t.R, parents["A1"]);
        Assert.Equal(toTop ? null : t.R, parents["O"]);
        // P was not in the move list and keeps R as its parent.
        Assert.Equal(t.R, parents["P"]);
    }

    [Fact]
    public void MalformedRequestsAreRejectedBeforeAnythingChanges()
    {
        using var host = Host.Start();
        var t = host.Seed();

        // One bad id makes the whole call throw, even though O is valid.
        Assert.Throws<ArgumentException>(() => host.Entities.DeleteEntities(new[] { t.O.ToString(), "not-a-guid" }));
        Assert.Throws<ArgumentException>(() => host.MassEdit.MoveEntities(t.R.ToString(), new[] { t.O.ToString(), "not-a-guid" }));
        Assert.Throws<ArgumentException>(() => host.Entities.MoveEntities("not-a-guid", new[] { t.O.ToString() }));
        // An empty id list gives a 400 result instead of an exception.
        Assert.IsType<BadRequestResult>(host.Entities.MoveEntities(t.R.ToString(), Array.Empty<string>()));
        Assert.IsType<BadRequestResult>(host.MassEdit.MoveEntities(t.R.ToString(), Array.Empty<string>()));

        // O is still top-level and all five entities remain, so none of the rejected calls changed
        // anything.
        var o = Rows(host.Entities.GetEntities(new EntityQuery { EntityId = t.O }, false, false)).Single();
        Assert.Null((Guid?)o["entity"]!["parent"]!["id"]);
        Assert.Equal(5, Rows(host.Entities.GetEntities(new EntityQuery(), false, false)).Count);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ConflictsListEntitiesChangedByAnotherUserOnlyWhenMultiUserIsOn(bool multiUser)
    {
        using var host = Host.Start(multiUser: multiUser);
        var t = host.Seed();
        // A separate scope stands for a second user named bob; his identity is set on that scope's
        // provider only.
        using var bob = host.Provider.CreateScope();
        bob.ServiceProvider.GetRequiredService<IScopedConfigurationUserIdentityProvider>().SetUser(new ConfigurationUser("bob"));
        // Bob overwrites A, which the host's own scope seeded.
        bob.ServiceProvider.GetRequiredService<EntitiesController>().SaveEntities(Json(Station(t.A, "A by bob", t.R)), false);

        var entities = TestHost.Content(bob.ServiceProvider.GetRequiredService<EntitiesController>().GetCurrentUserConflicts());
        var massEdit = TestHost.Content(bob.ServiceProvider.GetRequiredService<MassEditEntitiesController>().GetCurrentUserConflicts());

        // With multi-user off, Entities returns empty content and MassEdit returns an empty array.
        if (!multiUser)
        {
            Assert.Equal(string.Empty, entities);
            Assert.Empty(JArray.Parse(massEdit));
            return;
        }

        foreach (var conflicts in new[] { JArray.Parse(entities), JArray.Parse(massEdit) })
        {
            var conflict = Assert.Single(conflicts);
            Assert.Equal(t.A, (Guid)conflict["entityId"]!);
            Assert.Equal("bob", (string)conflict["userName"]!);
            Assert.Equal("A by bob", (string)conflict["userVersion"]!["name"]!);
            // The other users who changed A are listed as well.
            Assert.NotEmpty(conflict["otherUserNames"]!);
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void DuplicateCopiesTheTreeRenamesTheRootAndRemapsInnerReferences(bool underO)
    {
        using var host = Host.Start();
        var t = host.Seed();

        // A null ParentId places the copied root at top level.
        host.Entities.DuplicateEntityTree(new DuplicationQuery { Id = t.R, ParentId = underO ? t.O : null });

        var all = Rows(host.Entities.GetEntities(new EntityQuery(), false, false)).Select(r => r["entity"]!).ToArray();
        var originals = new[] { t.R, t.A, t.A1, t.P, t.O };
        // Copies are the entities whose ids are not original ids. O is not copied because it lies
        // outside R's subtree.
        var copies = all.Where(e => !originals.Contains((Guid)e["id"]!)).ToDictionary(e => (string)e["name"]!);
        // Only the root gets the " (copy)" suffix.
        Assert.Equal(new[] { "A", "A1", "P", "R (copy)" }, copies.Keys.Order());
        Assert.Equal(underO ? t.O : null, (Guid?)copies["R (copy)"]["parent"]!["id"]);
        Assert.Equal((Guid)copies["R (copy)"]["id"]!, (Guid)copies["A"]["parent"]!["id"]!);
        Assert.Equal((Guid)copies["A"]["id"]!, (Guid)copies["A1"]["parent"]!["id"]!);
        // The copied P's previousEntities reference is remapped from A to the copied A.
        Assert.Equal((Guid)copies["A"]["id"]!, (Guid)copies["P"]["previousEntities"]![0]!["id"]!);
        // The original A is still referenced only by the original P.
        Assert.Equal(new[] { "P" }, Names(host.Entities.GetEntities(new EntityQuery { ReferenceId = t.A }, false, false)));
    }

    [Fact]
    public void DuplicateGivesEmbeddedEntitiesInACollectionNewIds()
    {
        // Builds the host directly so Bundle can be registered as a model type.
        using var host = new Host(TestHost.Build(configure: services => services.AddSingleton(new ModelTypeRegistration(typeof(Bundle)))));
        var (id, first, second) = (Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
        // The triple-$ raw string interpolates {{{ }}}, so the single braces stay literal JSON.
        string Embedded(Guid seriesId) => $$$"""{"isEmbedded":true,"instance":{"$type":"http://schemas.fendavia.com/em2s/1.0.0/ScalarTimeSeries","id":"{{{seriesId}}}","name":"s"}}""";
        // Saved through MassEdit, which skips validation.
        host.MassEdit.SaveEntities(Json(Entity("Bundle", id, "B", null, $",\"series\":[{Embedded(first)},{Embedded(second)}]")));

        host.Entities.DuplicateEntityTree(new DuplicationQuery { Id = id });

        var copy = Rows(host.Entities.GetEntities(new EntityQuery(), false, false)).Select(r => r["entity"]!).Single(e => (Guid)e["id"]! != id);
        var ids = copy["series"]!.Select(r => (Guid)r["instance"]!["id"]!).ToArray();
        // The two embedded series in the copy get distinct ids, and neither reuses an original id.
        Assert.Equal(2, ids.Distinct().Count());
        Assert.DoesNotContain(first, ids);
        Assert.DoesNotContain(second, ids);
    }

    [Fact]
    public void DependenciesReportOnlyReferencesFromOutsideTheSubtree()
    {
        using var host = Host.Start();
        var t = host.Seed();

        // P's reference to A stays inside R's subtree and is omitted. Only O's reference to A1
        // comes from outside.
        var dependency = Assert.Single(host.Entities.GetReferencingEntities(t.R).Value!.Dependencies);
        Assert.Equal(t.A1, dependency.Id);
        Assert.Equal(new[] { t.O.ToString() }, dependency.Entities.Select(e => e.Id));

        host.Entities.DeleteEntities(new[] { t.A1.ToString() });
        // After A1 is deleted, O is still reported as referencing it.
        var gone = Assert.Single(host.Entities.GetReferencingEntities(t.A1).Value!.Dependencies);
        Assert.Equal(new[] { "O" }, gone.Entities.Select(e => e.Name));
        Assert.Empty(host.Entities.GetReferencingEntities(t.O).Value!.Dependencies);
    }

    private static string Json(params string[] entities) => "[" + string.Join(",", entities) + "]";

    /// <summary>
    /// The $$ raw string interpolates {{ }}. A null parent is written as JSON null. more is
    /// appended unchanged as extra members, so it must start with a comma.
    /// </summary>
    private static string Entity(string type, Guid id, string name, Guid? parent, string more)
        => $$"""{"$type":"{{Ns}}{{type}}","id":"{{id}}","name":"{{name}}","parent":{"id":{{(parent is null ? "null" : $"\"{parent}\"")}}}{{more}}}""";

    /// <summary>
    /// The code member is left out when code is null.
    /// </summary>
    private static string Site(Guid id, string name, Guid? parent, string? code)
        => Entity("SampleSite", id, name, parent, code is null ? string.Empty : $",\"code\":\"{code}\"");

    private static string Station(Guid id, string name, Guid? parent) => Entity("SampleStation", id, name, parent, string.Empty);

    /// <summary>
    /// The pipe refers to from through previousEntities, which is the reference that the
    /// ReferenceId queries and the dependency checks follow.
    /// </summary>
    private static string Pipe(Guid id, string name, Guid? parent, Guid from)
        => Entity("SamplePipe", id, name, parent, $$""","previousEntities":[{"id":"{{from}}"}]""");

    private static JArray Rows(IConvertToActionResult result) => JArray.Parse(TestHost.Content(result));

    /// <summary>
    /// Names are returned in the controller's row order.
    /// </summary>
    private static string[] Names(IConvertToActionResult result) => Rows(result).Select(r => (string)r["entity"]!["name"]!).ToArray();

    private sealed record Tree(Guid R, Guid A, Guid A1, Guid P, Guid O);

    /// <summary>
    /// An entity holding embedded series in a collection.
    /// </summary>
    [DataContract(Name = "Bundle", Namespace = Ns)]
    public sealed class Bundle : EntityBase
    {
        /// <summary>
        /// Each element can hold an embedded series instance or a reference by id.
        /// </summary>
        [DataMember]
        public List<EntityReference<ScalarTimeSeries>> Series { get; set; } = new();
    }

    /// <summary>
    /// The host's provider (multi-user and stateless flags set), a scope and a first version; optionally records
    /// the ids the repositories delete, in order.
    /// </summary>
    private sealed class Host(ServiceProvider provider) : TestScope(provider, withVersion: true)
    {
        public EntitiesController Entities => this.Get<EntitiesController>();

        public MassEditEntitiesController MassEdit => this.Get<MassEditEntitiesController>();

        /// <summary>
        /// Flags are written as bool strings ("True" or "False") into the host's configuration.
        /// </summary>
        public static Host Start(bool multiUser = false, bool stateless = false, List<Guid>? deleted = null)
            => new(TestHost.Build(
                new Dictionary<string, string?> { ["MultiUserConfiguration:Enabled"] = multiUser.ToString(), ["FeatureManagement:Stateless"] = stateless.ToString() },
                services =>
                {
                    if (deleted is not null)
                    {
                        // Takes the last registered factory type, which is the one a single
                        // resolution would use. ImplementationType must be set, so the factory is
                        // expected to be registered by type.
                        var factory = services.Last(d => d.ServiceType == typeof(IConfigurationRepositoriesFactory)).ImplementationType!;
                        // Registered after the original, so this wrapped factory is the one the
                        // container resolves.
                        services.AddScoped(sp => DeleteRecorder.Wrap<IConfigurationRepositoriesFactory>(ActivatorUtilities.CreateInstance(sp, factory), deleted));
                    }
                }));

        /// <summary>
        /// Saves all five in one request: R gets code "R1", P under R refers to A, and top-level O
        /// refers to A1.
        /// </summary>
        public Tree Seed()
        {
            var t = new Tree(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
            this.Entities.SaveEntities(Json(Site(t.R, "R", null, "R1"), Station(t.A, "A", t.R), Station(t.A1, "A1", t.A), Pipe(t.P, "P", t.R, t.A), Pipe(t.O, "O", null, t.A1)), false);
            return t;
        }
    }

    /// <summary>
    /// Hands calls on to the store's factory and the repositories it opens, noting each deleted id.
    /// </summary>
    public class DeleteRecorder : DispatchProxy
    {
        /// <summary>
        /// Set by Wrap right after Create, because DispatchProxy builds the proxy without
        /// constructor arguments.
        /// </summary>
        private object inner = null!;
        private List<Guid> deleted = null!;

        internal static T Wrap<T>(object inner, List<Guid> deleted)
        {
            // Create generates a type that derives from DeleteRecorder and implements T, so the
            // proxy can be cast back to reach its fields.
            var proxy = Create<T, DeleteRecorder>()!;
            var recorder = (DeleteRecorder)(object)proxy;
            (recorder.inner, recorder.deleted) = (inner, deleted);
            return proxy;
        }

        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            // Any method named Delete is recorded, and its first argument is taken to be the Guid
            // being deleted.
            if (method!.Name == nameof(IConfigurationRepository.Delete))
            {
                this.deleted.Add((Guid)args![0]!);
            }

            var result = method.Invoke(this.inner, args);
            // Repositories returned by the wrapped object are wrapped in turn with the same list,
            // so deletes on repositories opened through the factory are recorded too.
            return result is IConfigurationRepository repository ? Wrap<IConfigurationRepository>(repository, this.deleted) : result;
        }
    }
}
