// Stand-in for the platform: the root service provider over the host's DI container.
using FendaVia.Em2s.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s.Runtime;

/// <summary>
/// <see cref="IRootServiceProvider"/> over the root <see cref="IServiceProvider"/>.
/// </summary>
internal sealed class RootServiceProvider : IRootServiceProvider
{
    private readonly IServiceProvider root;

    /// <summary>
    /// Initializes a new instance of the <see cref="RootServiceProvider"/> class.
    /// </summary>
    public RootServiceProvider(IServiceProvider root)
    {
        this.root = root;
    }

    /// <inheritdoc />
    public TResult RunUnderServiceScope<TResult>(Func<IConfigurationRepositoriesFactory, TResult> func)
    {
        return this.RunUnderServiceScope<IConfigurationRepositoriesFactory, TResult>(func);
    }

    /// <inheritdoc />
    public TResult RunUnderServiceScope<TService, TResult>(Func<TService, TResult> func)
        where TService : notnull
    {
        ArgumentNullException.ThrowIfNull(func);
        using var scope = this.root.CreateScope();
        return func(scope.ServiceProvider.GetRequiredService<TService>());
    }

    /// <inheritdoc />
    public async Task<TResult> RunUnderServiceScopeAsync<TService1, TService2, TResult>(Func<TService1, TService2, Task<TResult>> func)
        where TService1 : notnull
        where TService2 : notnull
    {
        ArgumentNullException.ThrowIfNull(func);
        await using var scope = this.root.CreateAsyncScope();
        var provider = scope.ServiceProvider;
        return await func(provider.GetRequiredService<TService1>(), provider.GetRequiredService<TService2>());
    }

    /// <inheritdoc />
    public object? TryGetService(Type serviceType)
    {
        ArgumentNullException.ThrowIfNull(serviceType);
        return this.root.GetService(serviceType);
    }
}
