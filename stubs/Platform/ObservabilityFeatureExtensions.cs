// Stand-in for the platform: the observability feature that builds the OpenTelemetry meter provider.
using Lordetro.Em2s.Application.BuildingBlocks.Modularity;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using OpenTelemetry;
using OpenTelemetry.Metrics;

namespace Lordetro.Em2s.Application.Observability;

/// <summary>
/// Adds the observability feature to <see cref="RuntimeFeatures"/>.
/// </summary>
public static class ObservabilityFeatureExtensions
{
    /// <summary>
    /// Registers the OpenTelemetry meter provider (with a periodic reader exporting to the log) and
    /// lets a module configure it.
    /// </summary>
    public static RuntimeFeatures Observability(this RuntimeFeatures features, Action<ObservabilityFeatureOptions> configure)
    {
        ArgumentNullException.ThrowIfNull(features);
        ArgumentNullException.ThrowIfNull(configure);

        // The platform's meter provider, exporting to the log; the reader owns the exporter and
        // disposes it with the provider.
        new PlatformOpenTelemetryBuilder(features.Services).WithMetrics();
        features.Services.ConfigureOpenTelemetryMeterProvider((serviceProvider, builder) =>
            builder.AddReader(new PeriodicExportingMetricReader(
                new LoggingMetricExporter(serviceProvider.GetRequiredService<ILogger<LoggingMetricExporter>>()))));
        features.Services.AddSingleton<IHostedService, MeterProviderStartupService>();

        configure(new ObservabilityFeatureOptions(features.Services));

        return features;
    }

    /// <summary>
    /// The OpenTelemetry builder over the host's service collection.
    /// </summary>
    private sealed class PlatformOpenTelemetryBuilder : IOpenTelemetryBuilder
    {
        public PlatformOpenTelemetryBuilder(IServiceCollection services)
        {
            this.Services = services;
        }

        public IServiceCollection Services { get; }
    }
}
