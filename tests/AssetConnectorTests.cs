/*
 * Drives the asset connector through its controller and, in one test, directly, against a host
 * seeded by Seed with one configuration version, a site, two stations and a connector whose sample
 * CSV provider holds the rows under test. Synchronize and its variants start a job that only
 * previews changes, which Wait collects through SynchronizeWaitEnd. Confirm and cancel take the
 * preview's transaction id in a context built by Choose. The tests then read the stored entities
 * back through the host to see what was applied.
 */
using System.Text;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Sample;
using Lordetro.Em2s.Configuration.Common;
using Lordetro.Em2s.Configuration.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Lordetro.Em2s.Configuration.Tests;

/// <summary>
/// Asset connector endpoints (asset-connector/ routes): synchronize (with or without an uploaded file), confirm, cancel.
/// </summary>
public class AssetConnectorTests
{
    /// <summary>
    /// The column order every row below follows: for example, the update row of Changes puts the
    /// new name in Name, 45.7 and 4.8 in Latitude and Longitude and "New Co" in Operator.
    /// </summary>
    private const string Header = "Action;Type;Id;Name;ParentId;Code;Latitude;Longitude;Operator\n";

    [Fact]
    public void SynchronizeRunsTheConnectorOfTheStoreAsAJob()
    {
        using var host = new TestScope(TestHost.Build());
        var store = Seed(host, s => Changes(s));
        var controller = host.Get<AssetConnectorController>();

        // The preview lists two added stations, Pump A with four changed property paths (asserted
        // in sorted order), and Pump B as deleted. Pump B can still be read afterwards, so
        // synchronizing alone changes nothing stored.
        var result = Wait(controller, controller.Synchronize(store.Connector));

        Assert.NotEqual(Guid.Empty, result.TransactionId);
        Assert.True(result.CanSynchronize);
        Assert.Equal(["Pump C", "Pump D"], result.AddedEntities.Select(e => e.Name));
        var updated = Assert.Single(result.UpdatedEntities);
        Assert.Equal(["AttachedProperties[0].Operator", "Location.Latitude", "Location.Longitude", "Name"], updated.UpdatedProperties.Select(p => p.PropertyPath).Order());
        Assert.Equal("Pump B", Assert.Single(result.DeletedEntities).Name);
        Assert.Equal("4", Assert.Single(updated.AdditionalFieldValues).Value);
        Assert.Equal("Pump B", host.Read(store.Delete)?.Name);
    }

    [Fact]
    public void SynchronizeWithInputReadsTheUploadedFileInsteadOfTheConfiguredRows()
    {
        using var host = new TestScope(TestHost.Build());
        var store = Seed(host, _ => "Add;Station;;From rows;;;;;\n");
        var controller = host.Get<AssetConnectorController>();
        var file = Encoding.UTF8.GetBytes(Header + "Add;Site;;North;;N1;;;\nAdd;Station;;From file;;;45.1;4.2;\n");

        // The configured "From rows" row is absent from the result, so only the uploaded file was
        // read. Its single Site row yields two added entities, "North" and "North flow", ahead of
        // the station.
        var result = Wait(controller, controller.SynchronizeWithInput(store.Connector, new FormFile(new MemoryStream(file), 0, file.Length, "assetConnectorFile", "assets.csv")));

        Assert.Equal(["North", "North flow", "From file"], result.AddedEntities.Select(e => e.Name));
        Assert.True(result.CanSynchronize);
    }

    [Fact]
    public void ConfirmAppliesThePreviewAsAJobAndThenTheTransactionIsGone()
    {
        using var host = new TestScope(TestHost.Build());
        var store = Seed(host, s => Changes(s));
        var controller = host.Get<AssetConnectorController>();
        var preview = Wait(controller, controller.Synchronize(store.Connector));
        // Every proposed addition, every changed property of Pump A and every proposed deletion is
        // chosen, so confirming should apply the whole preview.
        var context = Choose(preview.TransactionId, preview.AddedEntities.Select(e => e.Id), preview.UpdatedEntities.Single().UpdatedProperties.Select(p => p.PropertyPath), preview.DeletedEntities.Select(e => e.Id), store.Update);

        var confirmed = Confirm(controller, context);
        // A second confirmation with the same context fails, which shows that the transaction is
        // consumed once it has been confirmed.
        var again = Confirm(controller, context);

        Assert.True(confirmed.IsSuccessful);
        Assert.All(preview.AddedEntities, e => Assert.NotNull(host.Read(e.Id)));
        var pump = (SampleStation)host.Read(store.Update)!;
        Assert.Equal(("Pump A2", 45.7, "New Co"), (pump.Name, pump.Location!.Latitude, Operator(pump)));
        Assert.Null(host.Read(store.Delete));
        Assert.False(again.IsSuccessful);
        var log = Assert.Single(again.Logs!);
        Assert.Equal((Severity.Error, $"The synchronization transaction '{preview.TransactionId}' was not found."), (log.Severity, log.Message));
    }

    [Fact]
    public void CancelDropsThePreviewAndAppliesNothing()
    {
        using var host = new TestScope(TestHost.Build());
        var store = Seed(host, s => Changes(s));
        var controller = host.Get<AssetConnectorController>();
        var preview = Wait(controller, controller.Synchronize(store.Connector));

        controller.CancelSynchronization(Choose(preview.TransactionId, [], [], [], store.Update));
        // This confirmation chooses real changes, yet after the cancel it fails with one log
        // naming the transaction, and Pump A and Pump B stay as seeded.
        var confirmed = Confirm(controller, Choose(preview.TransactionId, preview.AddedEntities.Select(e => e.Id), ["Name"], [store.Delete], store.Update));

        Assert.False(confirmed.IsSuccessful);
        Assert.Contains(preview.TransactionId.ToString(), Assert.Single(confirmed.Logs!).Message);
        Assert.Equal("Pump A", host.Read(store.Update)!.Name);
        Assert.NotNull(host.Read(store.Delete));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task AddedEntitiesWithoutParentGetTheDefaultParent(bool withDefaultParent)
    {
        using var host = new TestScope(TestHost.Build());
        // The first row has no ParentId and the second names Pump A as parent. Only the first
        // should take the connector's default parent, the site, and it should get none when Seed
        // leaves the default parent out.
        var store = Seed(host, s => $"Add;Station;;Orphan;;;45;4;\nAdd;Station;;Placed;{s.Update};;45;5;\n", withDefaultParent);
        var connector = (AssetConnector)host.Read(store.Connector)!;

        var result = await connector.SynchronizeAsync(new AssetConnectorContext { AssetConnectorId = store.Connector });

        Assert.Equal([withDefaultParent ? store.Parent : (Guid?)null, store.Update], result.AddedEntities.Select(e => e.ParentId));
        Assert.Empty(result.Warnings);
    }

    [Fact]
    public void ConfirmAppliesOnlyWhatWasChosenAmongTheProposedChanges()
    {
        using var host = new TestScope(TestHost.Build());
        var store = Seed(host, s => Changes(s));
        var controller = host.Get<AssetConnectorController>();
        var preview = Wait(controller, controller.Synchronize(store.Connector));
        var chosen = preview.AddedEntities.First();

        // Besides Pump C, the site's id is chosen both as an addition and as a deletion although
        // neither was proposed. Only two of Pump A's four changed paths are chosen.
        var confirmed = Confirm(controller, Choose(preview.TransactionId, [chosen.Id, store.Parent], ["AttachedProperties[0].Operator", "Location.Latitude"], [store.Parent], store.Update));

        Assert.True(confirmed.IsSuccessful);
        Assert.NotNull(host.Read(chosen.Id));
        Assert.Null(host.Read(preview.AddedEntities.Last().Id));
        var pump = (SampleStation)host.Read(store.Update)!;
        // Longitude stays at the seeded 4 and the name stays "Pump A", because only Latitude and
        // Operator were chosen. The unchosen Pump D, the unchosen deletion of Pump B and the
        // site's id are left as they were.
        Assert.Equal(("Pump A", 45.7, 4.0, "New Co"), (pump.Name, pump.Location!.Latitude, pump.Location.Longitude, Operator(pump)));
        Assert.NotNull(host.Read(store.Delete));
        Assert.NotNull(host.Read(store.Parent));
    }

    [Fact]
    public void ProviderLogsComeBackErrorsFirst()
    {
        using var host = new TestScope(TestHost.Build());
        var store = Seed(host, _ => $"Add;Station;;Pump C;;;;;\nUpdate;Station;{Guid.NewGuid()};Ghost;;;;;\nMove;Station;;Pump E;;;;;\nAdd;Station;;Pump F;;;north;4;\n");
        var controller = host.Get<AssetConnectorController>();

        var result = Wait(controller, controller.Synchronize(store.Connector));

        Assert.Equal([Severity.Error, Severity.Error, Severity.Warning, Severity.Information], result.Logs.Select(l => l.Severity));
        Assert.StartsWith("Line 4: Unknown action 'Move'", result.Logs.First().Message);
        Assert.False(result.CanSynchronize);
    }

    [Fact]
    public void SynchronizeAnUnknownConnectorAnswersOneErrorAndNoTransaction()
    {
        using var host = new TestScope(TestHost.Build());
        Seed(host, s => Changes(s));
        var controller = host.Get<AssetConnectorController>();
        var unknown = Guid.NewGuid();

        // For a connector id that was never stored, the preview carries an empty transaction id
        // and no changes, and only the not-found error is logged.
        var result = Wait(controller, controller.Synchronize(unknown));

        Assert.Equal((Guid.Empty, false, 0), (result.TransactionId, result.CanSynchronize, result.AddedEntities.Count));
        var log = Assert.Single(result.Logs);
        Assert.Equal((Severity.Error, $"The asset synchronization entity '{unknown}' was not found."), (log.Severity, log.Message));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void WaitOnAnUnknownJobAnswersNotFound(bool confirmation)
    {
        using var host = new TestScope(TestHost.Build());
        var controller = host.Get<AssetConnectorController>();
        // This job id was never started on the host, so both wait endpoints should answer not
        // found.
        var job = new LongRunningJob { Id = Guid.NewGuid() };

        // Both wait calls are read synchronously through Result.
        var result = confirmation ? controller.ConfirmSynchronizationWaitEnd(job).Result : controller.SynchronizeWaitEnd(job).Result;

        var notFound = Assert.IsType<NotFoundObjectResult>(result);
        Assert.Equal(ConfigurationResources.OperationNotFound, notFound.Value);
    }

    /// <summary>Rows adding two stations (one without parent), updating Pump A and deleting Pump B.</summary>
    private static string Changes(Stored s)
        => $"Add;Station;;Pump C;;;45.2;4.1;\nAdd;Station;;Pump D;{s.Parent};;;;\nUpdate;Station;{s.Update};Pump A2;;;45.7;4.8;New Co\nDelete;;{s.Delete};;;;;;\n";

    /// <summary>
    /// Creates a version holding the default parent site "Plant", the stations Pump A (located, operated by
    /// "Old Co") and Pump B, and a connector with the sample CSV provider configured with the given rows.
    /// </summary>
    private static Stored Seed(TestScope host, Func<Stored, string> rows, bool withDefaultParent = true)
    {
        // The version is created before anything is added, because the entities added to the host
        // need a version to be stored in.
        host.Get<IConfigurationVersionManager>().Create(new ConfigurationVersion("Assets"));
        var stored = new Stored(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
        var parent = new SampleSite { Id = stored.Parent, Name = "Plant", Code = "P" };
        var pumpA = new SampleStation { Id = stored.Update, Name = "Pump A", ParentId = parent.Id, Location = new Location(45, 4) };
        // Pump A gets one attached operator property, which the update row and the
        // "AttachedProperties[0].Operator" path refer to.
        pumpA.AttachedProperties.Add(new SampleStationOperator { Operator = "Old Co" });
        var pumpB = new SampleStation { Id = stored.Delete, Name = "Pump B", ParentId = parent.Id };
        var connector = new AssetConnector
        {
            Id = stored.Connector,
            Name = "CSV assets",
            DataProvider = new SampleCsvAssetProvider { Id = Guid.NewGuid(), Rows = Header + rows(stored) },
            DefaultParent = withDefaultParent ? parent : null,
        };

        host.Add(parent, pumpA, pumpB, connector);
        return stored;
    }

    /// <summary>
    /// This builds the confirmation context from the given ids and property paths. Every chosen
    /// property path goes to one update entry, for the entity given as updated, and when no paths
    /// are given there is no update entry at all.
    /// </summary>
    private static SynchronizationConfirmationContext Choose(Guid transactionId, IEnumerable<Guid> added, IEnumerable<string> properties, IEnumerable<Guid> deleted, Guid updated) => new()
    {
        TransactionId = transactionId,
        AddedEntities = added.Select(id => new AssetReadyForSynchronization { EntityID = id }).ToArray(),
        UpdatesEntities = properties.Any() ? [new UpdatedAssetReadyForSynchronization { EntityID = updated, PropertiesToUpdate = properties.ToArray() }] : [],
        DeletedEntities = deleted.Select(id => new AssetReadyForSynchronization { EntityID = id }).ToArray(),
    };

    private static AssetSynchronizationResultDto Wait(AssetConnectorController controller, LongRunningJob job)
        => TestHost.Completed(controller.SynchronizeWaitEnd(job));

    private static ConfirmSynchronizationDto Confirm(AssetConnectorController controller, SynchronizationConfirmationContext context)
        => TestHost.Completed(controller.ConfirmSynchronizationWaitEnd(controller.ConfirmSynchronization(context)));

    private static string? Operator(EntityBase entity)
        => entity.TryGetAttachedProperty(typeof(SampleStationOperator), out var attached) ? ((SampleStationOperator)attached!).Operator : null;

    /// <summary>
    /// These are the ids of the connector, the site, the station the rows update and the station
    /// they delete, all fixed before the rows are built.
    /// </summary>
    private sealed record Stored(Guid Connector, Guid Parent, Guid Update, Guid Delete);
}
