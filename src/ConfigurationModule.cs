/*
 * Plugs the configuration module into the application runtime. On initialization it registers the
 * configuration services and a map content provider with its source. It also adds configurator
 * registrations for the asset connector object and a mass-edit metadata builder, plus a metrics
 * instrumentation.
 */
using System.Diagnostics.CodeAnalysis;
using FendaVia.Em2s.Runtime;
using OpenTelemetry.Metrics;
using Lordetro.Em2s.Application.BuildingBlocks.Modularity;
using Lordetro.Em2s.Application.Configurator;
using Lordetro.Em2s.Application.Entities;
using Lordetro.Em2s.Application.Map;
using Lordetro.Em2s.Application.Observability;
using Lordetro.Em2s.Configuration.Services.Metrics;

namespace Lordetro.Em2s.Configuration.Services;

[ApplicationModule("Configuration")]
[ExcludeFromCodeCoverage]
public class ConfigurationModule : ModuleBase
{
    protected override void OnInitialize(RuntimeInitializationContext context)
    {
        // Base initialization runs before this module's own registrations.
        base.OnInitialize(context);

        context.Services.AddEm2sConfigurationServices(context.Configuration);
        context.Features.Map(options => options.RegisterMapContentProvider<MapViewConfigurationContentProvider, MapViewConfigurationContentSource>());
        context.Features.Configurator(options =>
        {
            options.RegisterObject<AssetConnector>();
            options.RegisterConfiguratorMassEditTableMetadataBuilder<CoreMassEditFormMetadataBuilder>();
        });

        // Both the instrumentation and its meter name are registered so that the meter's
        // measurements are collected.
        context.Features.Observability(options =>
            options.ConfigureMetrics(provider =>
                provider.AddInstrumentation<ConfigurationToolInstrumentation>()
                    .AddMeter(ConfigurationToolInstrumentation.MeterName)));
    }
}
