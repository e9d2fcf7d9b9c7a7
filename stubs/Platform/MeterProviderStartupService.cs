// Stand-in for the platform: builds the OpenTelemetry meter provider when the host starts.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using OpenTelemetry.Metrics;

namespace Lordetro.Em2s.Application.Observability;

/// <summary>
/// Resolves the <see cref="MeterProvider"/> at host start, so its meters listen from then on.
/// </summary>
public sealed class MeterProviderStartupService : IHostedService
{
    private readonly IServiceProvider serviceProvider;

    /// <summary>
    /// Creates the service.
    /// </summary>
    public MeterProviderStartupService(IServiceProvider serviceProvider)
    {
        this.serviceProvider = serviceProvider;
    }

    /// <summary>
    /// Builds the meter provider.
    /// </summary>
    public Task StartAsync(CancellationToken cancellationToken)
    {
        this.serviceProvider.GetService<MeterProvider>();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Nothing to stop: the container disposes the meter provider.
    /// </summary>
    public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
}
