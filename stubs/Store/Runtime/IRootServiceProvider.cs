// Stand-in for the platform: runs work in a fresh DI scope (for jobs that outlive their request) and resolves root services.
using FendaVia.Em2s.Configuration;

namespace FendaVia.Em2s.Runtime;

/// <summary>
/// Root service provider: creates service scopes for work that outlives a request.
/// </summary>
public interface IRootServiceProvider
{
    /// <summary>
    /// Runs <paramref name="func"/> with the repositories factory of a new scope.
    /// </summary>
    TResult RunUnderServiceScope<TResult>(Func<IConfigurationRepositoriesFactory, TResult> func);

    /// <summary>
    /// Runs <paramref name="func"/> with a service of a new scope.
    /// </summary>
    TResult RunUnderServiceScope<TService, TResult>(Func<TService, TResult> func)
        where TService : notnull;

    /// <summary>
    /// Runs <paramref name="func"/> with two services of a new scope; the scope ends when the task ends.
    /// </summary>
    Task<TResult> RunUnderServiceScopeAsync<TService1, TService2, TResult>(Func<TService1, TService2, Task<TResult>> func)
        where TService1 : notnull
        where TService2 : notnull;

    /// <summary>
    /// Resolves a root service, or null when it is not registered.
    /// </summary>
    object? TryGetService(Type serviceType);
}
