using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using Lordetro.Em2s.Configuration.Common;
using Lordetro.Em2s.Configuration.Host;
using Lordetro.Em2s.Configuration.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Configuration.Tests;

/// <summary>
/// Builds the service provider the way the host builds it, from the host's appsettings.json with
/// optional overrides and extra registrations, and reads what the controllers answer.
/// </summary>
internal static class TestHost
{
    public static ServiceProvider Build(IDictionary<string, string?>? settings = null, Action<IServiceCollection>? configure = null)
    {
        var configuration = new ConfigurationBuilder()
            .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json"))
            .AddInMemoryCollection(settings ?? new Dictionary<string, string?>())
            .Build();
        var services = new ServiceCollection();
        HostSetup.ConfigureServices(services, configuration);
        configure?.Invoke(services);
        return services.BuildServiceProvider();
    }

    /// <summary>
    /// The text of an answer the controller wrote as content.
    /// </summary>
    public static string Content(IConvertToActionResult result) => Assert.IsType<ContentResult>(result.Convert()).Content!;

    /// <summary>
    /// The results of a waited job, which must have completed, progress full.
    /// </summary>
    public static T Completed<T>(ActionResult<LongRunningJobResults<T>> waited)
    {
        var results = waited.Value ?? Assert.IsType<LongRunningJobResults<T>>(Assert.IsType<OkObjectResult>(waited.Result).Value);
        Assert.Equal((LongRunningJobStatus.Completed, 1m), (results.Status, results.Progress));
        return results.Results!;
    }
}

/// <summary>
/// A provider, one request scope and, when asked, a first open version "v1".
/// </summary>
internal class TestScope : IDisposable
{
    private readonly IServiceScope scope;

    public TestScope(ServiceProvider provider, bool withVersion = false)
    {
        this.Provider = provider;
        this.scope = provider.CreateScope();
        if (withVersion)
        {
            this.Get<VersionsController>().CreateNewVersion("v1");
        }
    }

    public ServiceProvider Provider { get; }

    public IServiceProvider Services => this.scope.ServiceProvider;

    public T Get<T>()
        where T : notnull => this.Services.GetRequiredService<T>();

    /// <summary>
    /// Saves entities in the current version straight through the store, without validation.
    /// </summary>
    public void Add(params IEntityBase[] entities)
    {
        using var repository = this.Get<IConfigurationRepositoriesFactory>().CreateConfigurationRepositoryFromCurrentVersion();
        foreach (var entity in entities)
        {
            repository.Add(entity);
        }

        repository.SaveChanges();
    }

    /// <summary>
    /// Reads an entity of the current version straight from the store.
    /// </summary>
    public IEntityBase? Read(Guid id)
    {
        using var repository = this.Get<IConfigurationRepositoriesFactory>().CreateConfigurationRepositoryFromCurrentVersion();
        return repository.Get(id);
    }

    public void Dispose()
    {
        this.scope.Dispose();
        this.Provider.Dispose();
    }
}
