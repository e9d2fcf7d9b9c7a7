// Stand-in for the platform: the registrations a module makes into the observability feature.
using Microsoft.Extensions.DependencyInjection;
using OpenTelemetry.Metrics;

namespace Lordetro.Em2s.Application.Observability;

/// <summary>
/// Registrations of the observability feature.
/// </summary>
public sealed class ObservabilityFeatureOptions
{
    private readonly IServiceCollection services;

    /// <summary>
    /// Creates the options over the service collection they register into.
    /// </summary>
    public ObservabilityFeatureOptions(IServiceCollection services)
    {
        this.services = services;
    }

    /// <summary>
    /// Configures the platform's OpenTelemetry meter provider (meters, instrumentations, readers).
    /// </summary>
    public ObservabilityFeatureOptions ConfigureMetrics(Action<MeterProviderBuilder> configure)
    {
        ArgumentNullException.ThrowIfNull(configure);

        this.services.ConfigureOpenTelemetryMeterProvider(configure);

        return this;
    }
}
