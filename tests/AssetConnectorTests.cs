using System.Text;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Sample;
using Lordetro.Em2s.Configuration.Common;
using Lordetro.Em2s.Configuration.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Configuration.Tests;

/// <summary>
/// Asset connector jobs (asset-connector/ routes): synchronize (with or without an uploaded file), confirm, cancel.
/// </summary>
public class AssetConnectorTests
{
    private const string Header = "Action;Type;Id;Name;ParentId;Code;Latitude;Longitude;Operator\n";

    [Fact]
    public void SynchronizeRunsTheConnectorOfTheStoreAsAJob()
    {
        using var provider = TestHost.Build();
        using var scope = provider.CreateScope();
        var store = Seed(scope.ServiceProvider, s => Changes(s));
        var controller = scope.ServiceProvider.GetRequiredService<AssetConnectorController>();

        var result = Wait(controller, controller.Synchronize(store.Connector));

        Assert.NotEqual(Guid.Empty, result.TransactionId);
        Assert.True(result.CanSynchronize);
        Assert.Equal(["Pump C", "Pump D"], result.AddedEntities.Select(e => e.Name));
        var updated = Assert.Single(result.UpdatedEntities);
        Assert.Equal(["AttachedProperties[0].Operator", "Location.Latitude", "Location.Longitude", "Name"], updated.UpdatedProperties.Select(p => p.PropertyPath).Order());
        Assert.Equal("Pump B", Assert.Single(result.DeletedEntities).Name);
        Assert.Equal("4", Assert.Single(updated.AdditionalFieldValues).Value);
        Assert.Equal("Pump B", Read(scope.ServiceProvider, store.Delete)?.Name);
    }

    [Fact]
    public void SynchronizeWithInputReadsTheUploadedFileInsteadOfTheConfiguredRows()
    {
        using var provider = TestHost.Build();
        using var scope = provider.CreateScope();
        var store = Seed(scope.ServiceProvider, _ => "Add;Station;;From rows;;;;;\n");
        var controller = scope.ServiceProvider.GetRequiredService<AssetConnectorController>();
        var file = Encoding.UTF8.GetBytes(Header + "Add;Site;;North;;N1;;;\nAdd;Station;;From file;;;45.1;4.2;\n");

        var result = Wait(controller, controller.SynchronizeWithInput(store.Connector, new FormFile(new MemoryStream(file), 0, file.Length, "assetConnectorFile", "assets.csv")));

        Assert.Equal(["North", "North flow", "From file"], result.AddedEntities.Select(e => e.Name));
        Assert.True(result.CanSynchronize);
    }

    [Fact]
    public void ConfirmAppliesThePreviewAsAJob()
    {
        using var provider = TestHost.Build();
        using var scope = provider.CreateScope();
        var store = Seed(scope.ServiceProvider, s => Changes(s));
        var controller = scope.ServiceProvider.GetRequiredService<AssetConnectorController>();
        var preview = Wait(controller, controller.Synchronize(store.Connector));

        var confirmed = Confirm(controller, Choose(preview.TransactionId, preview.AddedEntities.Select(e => e.Id), preview.UpdatedEntities.Single().UpdatedProperties.Select(p => p.PropertyPath), preview.DeletedEntities.Select(e => e.Id), store.Update));

        Assert.True(confirmed.IsSuccessful);
        Assert.All(preview.AddedEntities, e => Assert.NotNull(Read(scope.ServiceProvider, e.Id)));
        var pump = (SampleStation)Read(scope.ServiceProvider, store.Update)!;
        Assert.Equal(("Pump A2", 45.7, "New Co"), (pump.Name, pump.Location!.Latitude, Operator(pump)));
        Assert.Null(Read(scope.ServiceProvider, store.Delete));
    }

    [Fact]
    public void CancelDropsThePreviewAndAppliesNothing()
    {
        using var provider = TestHost.Build();
        using var scope = provider.CreateScope();
        var store = Seed(scope.ServiceProvider, s => Changes(s));
        var controller = scope.ServiceProvider.GetRequiredService<AssetConnectorController>();
        var preview = Wait(controller, controller.Synchronize(store.Connector));

        controller.CancelSynchronization(Choose(preview.TransactionId, [], [], [], store.Update));
        var confirmed = Confirm(controller, Choose(preview.TransactionId, preview.AddedEntities.Select(e => e.Id), ["Name"], [store.Delete], store.Update));

        Assert.False(confirmed.IsSuccessful);
        Assert.Contains(preview.TransactionId.ToString(), Assert.Single(confirmed.Logs!).Message);
        Assert.Equal("Pump A", Read(scope.ServiceProvider, store.Update)!.Name);
        Assert.NotNull(Read(scope.ServiceProvider, store.Delete));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task AddedEntitiesWithoutParentGetTheDefaultParent(bool withDefaultParent)
    {
        using var provider = TestHost.Build();
        using var scope = provider.CreateScope();
        var store = Seed(scope.ServiceProvider, s => $"Add;Station;;Orphan;;;45;4;\nAdd;Station;;Placed;{s.Update};;45;5;\n", withDefaultParent);
        var connector = (AssetConnector)Read(scope.ServiceProvider, store.Connector)!;

        var result = await connector.SynchronizeAsync(new AssetConnectorContext { AssetConnectorId = store.Connector });

        Assert.Equal([withDefaultParent ? store.Parent : (Guid?)null, store.Update], result.AddedEntities.Select(e => e.ParentId));
        Assert.Empty(result.Warnings);
    }

    [Fact]
    public void ConfirmAppliesOnlyWhatWasChosenAmongTheProposedChanges()
    {
        using var provider = TestHost.Build();
        using var scope = provider.CreateScope();
        var store = Seed(scope.ServiceProvider, s => Changes(s));
        var controller = scope.ServiceProvider.GetRequiredService<AssetConnectorController>();
        var preview = Wait(controller, controller.Synchronize(store.Connector));
        var chosen = preview.AddedEntities.First();

        var confirmed = Confirm(controller, Choose(preview.TransactionId, [chosen.Id, store.Parent], ["AttachedProperties[0].Operator", "Location.Latitude"], [store.Parent], store.Update));

        Assert.True(confirmed.IsSuccessful);
        Assert.NotNull(Read(scope.ServiceProvider, chosen.Id));
        Assert.Null(Read(scope.ServiceProvider, preview.AddedEntities.Last().Id));
        var pump = (SampleStation)Read(scope.ServiceProvider, store.Update)!;
        Assert.Equal(("Pump A", 45.7, 4.0, "New Co"), (pump.Name, pump.Location!.Latitude, pump.Location.Longitude, Operator(pump)));
        Assert.NotNull(Read(scope.ServiceProvider, store.Delete));
        Assert.NotNull(Read(scope.ServiceProvider, store.Parent));
    }

    [Fact]
    public void AConfirmedTransactionIsGone()
    {
        using var provider = TestHost.Build();
        using var scope = provider.CreateScope();
        var store = Seed(scope.ServiceProvider, s => Changes(s));
        var controller = scope.ServiceProvider.GetRequiredService<AssetConnectorController>();
        var preview = Wait(controller, controller.Synchronize(store.Connector));
        var context = Choose(preview.TransactionId, preview.AddedEntities.Select(e => e.Id), [], [], store.Update);
        Assert.True(Confirm(controller, context).IsSuccessful);

        var again = Confirm(controller, context);

        Assert.False(again.IsSuccessful);
        var log = Assert.Single(again.Logs!);
        Assert.Equal((Severity.Error, $"The synchronization transaction '{preview.TransactionId}' was not found."), (log.Severity, log.Message));
    }

    [Fact]
    public void ProviderLogsComeBackErrorsFirst()
    {
        using var provider = TestHost.Build();
        using var scope = provider.CreateScope();
        var store = Seed(scope.ServiceProvider, _ => $"Add;Station;;Pump C;;;;;\nUpdate;Station;{Guid.NewGuid()};Ghost;;;;;\nMove;Station;;Pump E;;;;;\nAdd;Station;;Pump F;;;91;4;\n");
        var controller = scope.ServiceProvider.GetRequiredService<AssetConnectorController>();

        var result = Wait(controller, controller.Synchronize(store.Connector));

        Assert.Equal([Severity.Error, Severity.Error, Severity.Warning, Severity.Warning, Severity.Information], result.Logs.Select(l => l.Severity));
        Assert.StartsWith("Line 4: Unknown action 'Move'", result.Logs.First().Message);
        Assert.False(result.CanSynchronize);
    }

    [Fact]
    public void SynchronizeAnUnknownConnectorAnswersOneErrorAndNoTransaction()
    {
        using var provider = TestHost.Build();
        using var scope = provider.CreateScope();
        Seed(scope.ServiceProvider, s => Changes(s));
        var controller = scope.ServiceProvider.GetRequiredService<AssetConnectorController>();
        var unknown = Guid.NewGuid();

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
        using var provider = TestHost.Build();
        using var scope = provider.CreateScope();
        var controller = scope.ServiceProvider.GetRequiredService<AssetConnectorController>();
        var job = new LongRunningJob { Id = Guid.NewGuid() };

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
    private static Stored Seed(IServiceProvider services, Func<Stored, string> rows, bool withDefaultParent = true)
    {
        services.GetRequiredService<IConfigurationVersionManager>().Create(new ConfigurationVersion("Assets"));
        var stored = new Stored(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
        var parent = new SampleSite { Id = stored.Parent, Name = "Plant", Code = "P" };
        var pumpA = new SampleStation { Id = stored.Update, Name = "Pump A", ParentId = parent.Id, Location = new Location(45, 4) };
        pumpA.AttachedProperties.Add(new SampleStationOperator { Operator = "Old Co" });
        var pumpB = new SampleStation { Id = stored.Delete, Name = "Pump B", ParentId = parent.Id };
        var connector = new AssetConnector
        {
            Id = stored.Connector,
            Name = "CSV assets",
            DataProvider = new SampleCsvAssetProvider { Id = Guid.NewGuid(), Rows = Header + rows(stored) },
            DefaultParent = withDefaultParent ? parent : null,
        };

        using var repository = services.GetRequiredService<IConfigurationRepositoriesFactory>().CreateConfigurationRepositoryFromCurrentVersion();
        foreach (var entity in new EntityBase[] { parent, pumpA, pumpB, connector })
        {
            repository.Add(entity);
        }

        repository.SaveChanges();
        return stored;
    }

    private static SynchronizationConfirmationContext Choose(Guid transactionId, IEnumerable<Guid> added, IEnumerable<string> properties, IEnumerable<Guid> deleted, Guid updated) => new()
    {
        TransactionId = transactionId,
        AddedEntities = added.Select(id => new AssetReadyForSynchronization { EntityID = id }).ToArray(),
        UpdatesEntities = properties.Any() ? [new UpdatedAssetReadyForSynchronization { EntityID = updated, PropertiesToUpdate = properties.ToArray() }] : [],
        DeletedEntities = deleted.Select(id => new AssetReadyForSynchronization { EntityID = id }).ToArray(),
    };

    private static AssetSynchronizationResultDto Wait(AssetConnectorController controller, LongRunningJob job)
    {
        var results = Assert.IsType<LongRunningJobResults<AssetSynchronizationResultDto>>(Assert.IsType<OkObjectResult>(controller.SynchronizeWaitEnd(job).Result).Value);
        Assert.Equal(LongRunningJobStatus.Completed, results.Status);
        return results.Results!;
    }

    private static ConfirmSynchronizationDto Confirm(AssetConnectorController controller, SynchronizationConfirmationContext context)
    {
        var job = controller.ConfirmSynchronization(context);
        var results = Assert.IsType<LongRunningJobResults<ConfirmSynchronizationDto>>(Assert.IsType<OkObjectResult>(controller.ConfirmSynchronizationWaitEnd(job).Result).Value);
        Assert.Equal((LongRunningJobStatus.Completed, 1m), (results.Status, results.Progress));
        return results.Results!;
    }

    private static IEntityBase? Read(IServiceProvider services, Guid id)
    {
        using var repository = services.GetRequiredService<IConfigurationRepositoriesFactory>().CreateConfigurationRepositoryFromCurrentVersion();
        return repository.Get(id);
    }

    private static string? Operator(EntityBase entity)
        => entity.TryGetAttachedProperty(typeof(SampleStationOperator), out var attached) ? ((SampleStationOperator)attached!).Operator : null;

    private sealed record Stored(Guid Connector, Guid Parent, Guid Update, Guid Delete);
}
