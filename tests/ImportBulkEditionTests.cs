/*
 * Drives mass import and time-series bulk edition through controllers resolved from an Env scope.
 * Import tests ask GetImportConfiguration for the CSV columns and template fields, then map each
 * field to the column with the same name. They post template, CSV text and mapping to
 * ImportEntities and read the added entities and errors back with the entities serializer.
 * Bulk-edition tests create sites whose flow series become rows, read them with Env.Find in a
 * fixed order, and build SaveAsync requests from those rows with Key and NewSeries. Probe types
 * are registered per Env to cover model shapes that the sample types lack.
 */
using System.Globalization;
using System.Runtime.Serialization;
using System.Text.Json;
using FendaVia.Em2s;
using FendaVia.Em2s.Metadata;
using FendaVia.Em2s.Sample;
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Configuration.Common;
using Lordetro.Em2s.Configuration.Services;
using Lordetro.Em2s.Configuration.Services.BulkEdition;
using Lordetro.Em2s.Configuration.Services.BulkEdition.Models;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace Lordetro.Em2s.Configuration.Tests;

/// <summary>
/// Mass import (mass-import/ routes) and time-series bulk edition (bulk-edition/time-series/ routes), through the
/// controllers the host builds.
/// </summary>
public class ImportBulkEditionTests
{
    /// <summary>
    /// Full data contract names as the controllers expect them in type-name fields.
    /// </summary>
    private const string Site = "http://schemas.fendavia.com/em2s/sample/1.0.0/SampleSite";
    private const string Series = "http://schemas.fendavia.com/em2s/1.0.0/ScalarTimeSeries";
    private const string NoneSource = "http://schemas.fendavia.com/em2s/1.0.0/NoneDataConnectorSource";
    private const string ProbeNs = "http://schemas.example/probe/1.0.0/";
    /// <summary>
    /// Registered together; because ProbeSource is among them, Env also registers ProbeBuilder.
    /// </summary>
    private static readonly Type[] BulkProbes = { typeof(ProbeSource), typeof(ProbeSettings), typeof(ProbeBase), typeof(ProbeSite) };
    /// <summary>
    /// A header and three rows. The second row quotes a name containing a comma and a description
    /// with doubled quotes, which reads as say "hi". The third row leaves Code empty, which
    /// produces the one validation error.
    /// </summary>
    private const string Csv = "Name,Code,Description\nS1,C1,d1\n\"S,2\",C2,\"say \"\"hi\"\"\"\nS3,,d3\n";

    [Fact]
    public void MappingConfigurationListsTheHeaderColumnsAndTheTemplateFields()
    {
        using var env = new Env();

        var mapping = env.GetMapping(env.ImportTemplate());

        Assert.Equal(new[] { "Name", "Code", "Description" }, mapping.Columns.Select(c => c.Name));
        // Indices are zero-based positions in the header.
        Assert.Equal(new[] { 0, 1, 2 }, mapping.Columns.Select(c => c.Index));
        // Mnemonic is offered by the template but has no CSV column, so it stays unmapped in the
        // import test.
        Assert.Equal(new[] { "Code", "Description", "Mnemonic", "Name" }, mapping.Mapping.Select(m => m.PropertyName).Order());
        Assert.All(mapping.Mapping, m => Assert.True(m.IsInput));
    }

    [Theory]
    [InlineData(true, 3)]
    [InlineData(false, 0)]
    public void ImportBuildsOneEntityARowReportsFailuresAndSavesOnlyWhenAsked(bool persists, int stored)
    {
        using var env = new Env();
        var template = env.ImportTemplate();
        var mapping = env.GetMapping(template);
        foreach (var field in mapping.Mapping)
        {
            // Fields with no column of the same name, such as Mnemonic, get a null column.
            field.MappedColumn = mapping.Columns.FirstOrDefault(c => c.Name == field.PropertyName);
        }

        // A field naming no property of the site is skipped.
        var unknown = new MassImportEntityFieldMapping(env.SiteProperty("Name")) { PropertyName = "Nope", IsInput = true, MappedColumn = mapping.Columns[1] };
        // The configuration is rebuilt because its Mapping array cannot be appended to in place.
        mapping = new MassImportMappingConfiguration(mapping.Columns, mapping.Mapping.Append(unknown).ToArray());
        var body = env.Serializer.WriteJson(new MassImportRequest { Entity = template, StringContent = Csv, Mapping = mapping });

        var result = JObject.Parse(TestHost.Content(env.Get<MassImportController>().ImportEntities(persists, body)));

        var sites = env.Serializer.ReadJson<SampleSite[]>(result["addedEntities"]!.ToString());
        Assert.Equal(new[] { "S1", "S,2", "S3" }, sites.Select(s => s.Name));
        // An empty cell gives null rather than an empty string.
        Assert.Equal(new[] { "C1", "C2", null }, sites.Select(s => s.Code));
        Assert.Equal(new[] { "d1", "say \"hi\"", "d3" }, sites.Select(s => s.Description));
        // The single error comes from S3's empty Code; the unknown field adds no error.
        Assert.Equal(new[] { "The Code field is required." }, result["errors"]!.ToObject<string[]>());
        // Sites are stored only when persists is true; the added entities are returned either way.
        Assert.Equal(stored, env.Stored<SampleSite>().Length);
    }

    [Fact]
    public void MappingAndImportTakeDecimalAndDateTimeMembers()
    {
        using var env = new Env(typeof(ProbeAsset));
        var template = new ProbeAsset { Name = "template" };
        // A null mapping makes the body suitable for the configuration request.
        string Body(MassImportMappingConfiguration? mapping)
            => env.Serializer.WriteJson(new MassImportRequest { Entity = template, StringContent = "Price,Since\n1.5,2024-05-01\n", Mapping = mapping });

        var mapping = env.Serializer.ReadJson<MassImportMappingConfiguration>(TestHost.Content(env.Get<MassImportController>().GetImportConfiguration(Body(null))));
        foreach (var field in mapping.Mapping)
        {
            field.MappedColumn = mapping.Columns.FirstOrDefault(c => c.Name == field.PropertyName);
        }

        // Both the decimal and the DateTime members are offered as inputs.
        Assert.Equal(2, mapping.Mapping.Count(m => m.PropertyName is "Price" or "Since" && m.IsInput));
        var result = JObject.Parse(TestHost.Content(env.Get<MassImportController>().ImportEntities(false, Body(mapping))));
        var asset = Assert.Single(env.Serializer.ReadJson<ProbeAsset[]>(result["addedEntities"]!.ToString()));
        // The Price cell parses as the decimal 1.5 and the Since cell as a DateTime.
        Assert.Equal((1.5m, new DateTime(2024, 5, 1)), (asset.Price, asset.Since));
    }

    [Fact]
    public async Task MetadataListsTheParentTypesAndTheColumnsOfEachSeriesAndSourceType()
    {
        using var env = new Env();

        var metadata = await env.Get<BulkEditionTimeSeriesController>().GetMetadataAsync(default);

        // With only the sample types registered, the site is the only parent type.
        Assert.Equal(new[] { Site }, metadata.ParentTypes);
        Assert.Contains(Series, metadata.MetadataByTypeName.Keys);
        // The none source has a single column, defaultValue.
        Assert.Equal("defaultValue", Assert.Single(metadata.MetadataByTypeName[NoneSource]).MemberName);
    }

    [Fact]
    public async Task QueryGivesARowPerReferenceSlotBelowTheNode()
    {
        using var env = new Env();
        var a = env.CreateSite("Site A");
        env.CreateSite("Site B");
        // Site C sits under Site A, so it is the only row below A.
        var c = env.CreateSite("Site C", a.Id);

        var all = await env.Find();
        var belowA = await env.Find(a.Id);

        Assert.Equal(new[] { "Site A", "Site B", "Site C" }, all.Select(r => r.ReferenceMetadata.EntityName));
        Assert.Equal(3, all.Select(r => r.Id).OfType<Guid>().Distinct().Count());
        // Each row's parent is the site that holds the reference.
        Assert.All(all, r => Assert.Equal(r.ReferenceMetadata.EntityId, r.Parent.Value));
        // Every row comes from the Flow member and carries the site's Code as an additional
        // property.
        Assert.All(all, r => Assert.Equal((SampleMassEditTableMetadataBuilder.FlowDisplayName, "Flow", "Code"), (r.ReferenceMetadata.PropertyName, r.ReferenceMetadata.PropertyPath, r.ReferenceEntityAdditionalProperties.Single().PropertyPath)));
        // Rows below a node leave out the node's own row.
        Assert.Equal(c.Id, Assert.Single(belowA).ReferenceMetadata.EntityId);
    }

    [Fact]
    public async Task MetadataLeavesOutSelfTypedMembersAndMembersWithNoColumns()
    {
        using var env = new Env(BulkProbes);

        var metadata = await env.Get<BulkEditionTimeSeriesController>().GetMetadataAsync(default);

        // Only unitEntity is listed; Next, which is of ProbeSource's own type, and Settings, whose
        // type has no contract name, are left out.
        Assert.Equal(new[] { "unitEntity" }, metadata.MetadataByTypeName[ProbeNs + "ProbeSource"].Select(c => c.MemberName));
    }

    [Fact]
    public async Task QueryGivesARowForAParentWhoseBaseTypeHasNoContractName()
    {
        using var env = new Env(BulkProbes);
        // ProbeSite's base has no contract name, and its Flow reference is unset.
        env.Add(new ProbeSite { Id = Guid.NewGuid(), Name = "Probe" });

        var rows = (await env.Get<BulkEditionTimeSeriesController>().FindAsync(new BulkEditionTimeSeriesFindRequest { ParentTypeName = ProbeNs + "ProbeSite", TimeSeriesTypeName = Series }, default)).Rows;

        var row = Assert.Single(rows);
        // The unset reference still gives a row, with a null series id.
        Assert.Equal(("Probe", "Flow", null), (row.ReferenceMetadata.EntityName, row.ReferenceMetadata.PropertyPath, row.Id));
    }

    [Fact]
    public async Task SaveSetsAReferenceCellOnAnUnsetReference()
    {
        using var env = new Env(BulkProbes);
        env.CreateSite("Site A");
        var unit = Guid.NewGuid();
        // A reference cell is an object whose value member holds the id.
        var source = new Dictionary<string, JsonElement> { ["unitEntity"] = JsonSerializer.SerializeToElement(new { value = unit }) };

        await env.Get<BulkEditionTimeSeriesController>().SaveAsync(new BulkEditionTimeSeriesSaveRequest
        {
            TimeSeriesTypeName = Series,
            Updated = new[] { (await env.Find())[0] with { SourceType = ProbeNs + "ProbeSource", Source = source } },
        }, default);

        // Reading back returns the same id under value.
        Assert.Equal(unit, (await env.Find())[0].Source["unitEntity"].GetProperty("value").GetGuid());
    }

    [Fact]
    public async Task SaveUpdatesDetachesAndDeletesSeries()
    {
        using var env = new Env();
        env.CreateSite("Site A");
        env.CreateSite("Site B");
        env.CreateSite("Site C");
        var rows = await env.Find();
        // The cell for the none source's only column.
        var source = new Dictionary<string, JsonElement> { ["defaultValue"] = JsonSerializer.SerializeToElement(4.5) };

        await env.Get<BulkEditionTimeSeriesController>().SaveAsync(new BulkEditionTimeSeriesSaveRequest
        {
            TimeSeriesTypeName = Series,
            Updated = new[] { rows[0] with { Name = "Flow A2", SourceType = NoneSource, Source = source } },
            Detached = new[] { Key(rows[1]) },
            Deleted = new[] { Key(rows[2]) },
        }, default);

        var after = await env.Find();
        Assert.Equal(("Flow A2", NoneSource, 4.5), (after[0].Name, after[0].SourceType, after[0].Source["defaultValue"].GetDouble()));
        // B's slot is now empty; slotted rows sort first by entity name.
        Assert.Null(after[1].Id);
        // The detached series remains as a row with no reference metadata.
        Assert.Contains(after, r => r.Id == rows[1].Id && r.ReferenceMetadata is null);
        // The deleted series is gone from the store.
        Assert.DoesNotContain(env.Stored<ScalarTimeSeries>(), s => s.Id == rows[2].Id);
    }

    [Fact]
    public async Task SaveFillsDetachedSlotsWithNewSeriesSavedWithTheirParents()
    {
        using var env = new Env();
        env.CreateSite("Site A");
        env.CreateSite("Site B");
        var rows = await env.Find();

        // Both slots are emptied, then filled with new series in the same request.
        await env.Get<BulkEditionTimeSeriesController>().SaveAsync(new BulkEditionTimeSeriesSaveRequest
        {
            TimeSeriesTypeName = Series,
            Detached = rows.Select(Key).ToArray(),
            Updated = new[] { NewSeries(rows[0], "New A"), NewSeries(rows[1], null) },
        }, default);

        var after = await env.Find();
        var slotted = after.Where(r => r.ReferenceMetadata is not null).ToArray();
        // A null name gives the new series the default name Flow.
        Assert.Equal(new[] { "New A", "Flow" }, slotted.Select(r => r.Name));
        Assert.All(slotted, r => Assert.Equal(r.ReferenceMetadata.EntityId, r.Parent.Value));
        // The detached originals remain as unslotted rows.
        Assert.Equal(rows.Select(r => r.Id).Order(), after.Where(r => r.ReferenceMetadata is null).Select(r => r.Id).Order());
        // Two originals plus two new series.
        Assert.Equal(4, env.Stored<ScalarTimeSeries>().Length);
    }

    [Fact]
    public async Task SaveDeletesBeforeItUpsertsSoAnEmbeddedSeriesCanBeReplacedInOneRequest()
    {
        using var env = new Env();
        var siteId = Guid.NewGuid();
        var embeddedId = Guid.NewGuid();
        // The quadruple-$ raw string interpolates {{{{ }}}}. The site's flow is an embedded series
        // instance.
        env.Get<EntitiesController>().SaveEntities($$$$"""[{"$type":"{{{{Site}}}}","id":"{{{{siteId}}}}","name":"Site E","code":"E","flow":{"isEmbedded":true,"instance":{"id":"{{{{embeddedId}}}}","name":"Old"}}}]""");
        var row = Assert.Single(await env.Find());
        Assert.Equal((embeddedId, true), (row.Id!.Value, row.ReferenceMetadata.IsEmbedded));

        await env.Get<BulkEditionTimeSeriesController>().SaveAsync(new BulkEditionTimeSeriesSaveRequest
        {
            TimeSeriesTypeName = Series,
            Deleted = new[] { Key(row) },
            Updated = new[] { NewSeries(row, "New") },
        }, default);

        // The replacement keeps the slot embedded and gets a new id, so the delete ran before the
        // upsert.
        var replaced = Assert.Single(await env.Find());
        Assert.Equal(("New", true), (replaced.Name, replaced.ReferenceMetadata.IsEmbedded));
        Assert.NotEqual(embeddedId, replaced.Id);
    }

    [Fact]
    public async Task SaveNamingAnUnknownSeriesTypeIsRefusedAndChangesNothing()
    {
        using var env = new Env();
        env.CreateSite("Site A");
        env.CreateSite("Site B");
        var rows = await env.Find();

        // An unknown series type throws.
        await Assert.ThrowsAsync<ArgumentException>(() => env.Get<BulkEditionTimeSeriesController>().SaveAsync(new BulkEditionTimeSeriesSaveRequest
        {
            TimeSeriesTypeName = "http://schemas.fendavia.com/em2s/1.0.0/Unknown",
            Deleted = rows.Select(Key).ToArray(),
        }, default));
        // The same ids remain afterwards, so none of the requested deletions happened.
        Assert.Equal(rows.Select(r => r.Id), (await env.Find()).Select(r => r.Id));
    }

    [Theory]
    [InlineData("a,\"b,c\",d", ",", "|", new[] { "a", "b,c", "d" })]
    [InlineData("\"say \"\"hi\"\"\";x", ";", "|", new[] { "say \"hi\"", "x" })]
    [InlineData("a;b,c", "", ";", new[] { "a", "b,c" })]
    public void CsvReaderSplitsOnTheDelimiterOrTheCultureListSeparatorOutsideQuotes(string line, string delimiter, string listSeparator, string[] expected)
    {
        // The invariant culture is read-only, so a clone is needed to change its list separator.
        var culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        culture.TextInfo.ListSeparator = listSeparator;
        var previous = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = culture;
        try
        {
            Assert.Equal(expected, Assert.Single(new CsvReader(new StringReader(line), delimiter).ReadToEnd()));
        }
        finally
        {
            // CurrentCulture is per-thread state, so it is restored even when the assertion fails.
            CultureInfo.CurrentCulture = previous;
        }
    }

    /// <summary>
    /// A source whose unit entity is stored as a reference under the member's name, with a next source of its own
    /// type and settings of a type with no data contract name.
    /// </summary>
    [DataContract(Name = "ProbeSource", Namespace = ProbeNs)]
    public sealed class ProbeSource : TimeSeriesSource<double>
    {
        [DataMember(Name = "UnitEntity")]
        public Quantity? Unit { get; set; }

        [DataMember(Name = "Unit")]
        public EntityReference<Quantity>? UnitReference { get; set; }

        /// <summary>
        /// A member of the source's own type, which metadata leaves out.
        /// </summary>
        [DataMember]
        public ProbeSource? Next { get; set; }

        /// <summary>
        /// A member whose type has no data contract name, which metadata also leaves out.
        /// </summary>
        [DataMember]
        public ProbeSettings? Settings { get; set; }
    }

    /// <summary>
    /// A model type with no data contract name.
    /// </summary>
    public sealed class ProbeSettings
    {
        public int Level { get; set; }
    }

    /// <summary>
    /// An entity base type with no data contract name.
    /// </summary>
    public class ProbeBase : EntityBase;

    /// <summary>
    /// A parent of a flow series, derived from <see cref="ProbeBase"/>.
    /// </summary>
    [DataContract(Name = "ProbeSite", Namespace = ProbeNs)]
    public sealed class ProbeSite : ProbeBase
    {
        /// <summary>
        /// Starts unset, so a new ProbeSite gives a row with no series id.
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        public EntityReference<ScalarTimeSeries> Flow { get; set; } = new();
    }

    /// <summary>
    /// An entity with a decimal and a date.
    /// </summary>
    [DataContract(Name = "ProbeAsset", Namespace = ProbeNs)]
    public sealed class ProbeAsset : EntityBase
    {
        [DataMember]
        public decimal Price { get; set; }

        [DataMember]
        public DateTime Since { get; set; }
    }

    /// <summary>
    /// Column converter for the probe source.
    /// </summary>
    public sealed class ProbeBuilder : IMassEditTableMetadataBuilder
    {
        /// <summary>
        /// Without this converter ProbeSource would have no columns.
        /// </summary>
        public void Configure(IMassEditionBuilderContext service) => service.AddObjectColumnConverter<ProbeSource>();
    }

    /// <summary>
    /// Requires a row with an id; rows for empty slots would throw here.
    /// </summary>
    private static BulkEditionTimeSeriesRowKey Key(BulkEditionTimeSeriesRow row) => new() { Id = row.Id!.Value, ReferenceMetadata = row.ReferenceMetadata };

    private static BulkEditionTimeSeriesRow NewSeries(BulkEditionTimeSeriesRow slot, string? name)
        => slot with { Id = null, Name = name, Parent = new(null, null), Quantity = new(null, null) };

    /// <summary>
    /// The host's provider, a scope and an open configuration version.
    /// </summary>
    private sealed class Env : TestScope
    {
        public Env(params Type[] modelTypes)
            : base(TestHost.Build(configure: services =>
            {
                foreach (var type in modelTypes)
                {
                    services.AddSingleton(new ModelTypeRegistration(type));
                }

                // ProbeBuilder is needed only when ProbeSource is registered.
                if (modelTypes.Contains(typeof(ProbeSource)))
                {
                    services.AddSingleton<IMassEditTableMetadataBuilder, ProbeBuilder>();
                }
            }), withVersion: true)
        {
            this.Serializer = this.Get<Em2sEntitiesJsonSerializer>();
        }

        public Em2sEntitiesJsonSerializer Serializer { get; }

        /// <summary>
        /// Creates and stores the site, then reads the returned JSON back into the model type.
        /// </summary>
        public SampleSite CreateSite(string name, Guid? parentId = null)
            => (SampleSite)this.Serializer.ReadJson<EntityBase>(TestHost.Content(this.Get<EntitiesController>().CreateObject(
                new CreateObjectInfo { DataContractFullName = Site, EntityName = name, ParentId = parentId, SaveEntityAfterCreate = true })));

        /// <summary>
        /// A site template whose flow points at a stored series, so only the code can fail validation.
        /// </summary>
        public SampleSite ImportTemplate()
        {
            // The template's flow points at a stored series by id only, so the site's flow
            // requirement is met.
            var flow = this.Serializer.ReadJson<EntityBase>(TestHost.Content(this.Get<EntitiesController>().CreateObject(
                new CreateObjectInfo { DataContractFullName = Series, EntityName = "flow", SaveEntityAfterCreate = true })));
            return this.Serializer.ReadJson<SampleSite>($$$"""{"name":"template","flow":{"id":"{{{flow.Id}}}"}}""");
        }

        public MassImportMappingConfiguration GetMapping(SampleSite template)
        {
            var body = this.Serializer.WriteJson(new MassImportRequest { Entity = template, StringContent = Csv });
            // The body has no mapping, so the controller returns the columns and fields to be
            // mapped.
            return this.Serializer.ReadJson<MassImportMappingConfiguration>(TestHost.Content(this.Get<MassImportController>().GetImportConfiguration(body)));
        }

        public FendaVia.Em2s.Metadata.PropertyMetadata SiteProperty(string name)
            => this.Get<FendaVia.Em2s.Metadata.IModelMetadata>().GetTypeMetadata(typeof(SampleSite))!.Properties.Single(p => p.Name == name);

        public T[] Stored<T>() where T : EntityBase
            => this.Get<IEntityRepository>().GetEntitiesFromRepository(new EntityCriteria { Types = { typeof(T) } }).OfType<T>().ToArray();

        public async Task<BulkEditionTimeSeriesRow[]> Find(Guid? node = null)
            => (await this.Get<BulkEditionTimeSeriesController>().FindAsync(new BulkEditionTimeSeriesFindRequest { ParentTypeName = Site, TimeSeriesTypeName = Series, HierarchyNodeId = node }, default))
                .Rows.OrderBy(r => r.ReferenceMetadata is null).ThenBy(r => r.ReferenceMetadata?.EntityName).ThenBy(r => r.Name, StringComparer.Ordinal).ToArray();
    }
}
