using System.Diagnostics;
using System.Diagnostics.Metrics;
using FendaVia.Em2s.Configuration;

namespace Lordetro.Em2s.Configuration.Services.Metrics;

/// <summary>
/// Metrics of the configuration tool, published by the meter <see cref="MeterName" />: how many version
/// applications ran and how long each took, tagged with the user and the outcome. The meter comes from the
/// container's <see cref="IMeterFactory" />, which disposes it with the container.
/// </summary>
public sealed class ConfigurationToolInstrumentation
{
    /// <summary>
    /// The name of the meter the instruments belong to.
    /// </summary>
    public const string MeterName = "Em2s.ConfigurationTool";

    private readonly Meter meter;
    private readonly Counter<long> versionApplications;
    private readonly Histogram<double> versionApplicationDuration;

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationToolInstrumentation" /> class.
    /// </summary>
    /// <param name="meterFactory">The container's meter factory (the meter belongs to the container that made it).</param>
    public ConfigurationToolInstrumentation(IMeterFactory meterFactory)
    {
        ArgumentNullException.ThrowIfNull(meterFactory);
        this.meter = meterFactory.Create(MeterName);
        this.versionApplications = this.meter.CreateCounter<long>(
            "em2s.configuration_tool.version_applications",
            unit: "{application}",
            description: "Number of configuration version applications.");
        this.versionApplicationDuration = this.meter.CreateHistogram<double>(
            "em2s.configuration_tool.version_application.duration",
            unit: "ms",
            description: "Duration of configuration version applications.");
    }

    /// <summary>
    /// Records the end of a version application.
    /// </summary>
    /// <param name="username">The user who applied the version.</param>
    /// <param name="milliseconds">How long the application took, in milliseconds.</param>
    /// <param name="result">The validation results of the applied version.</param>
    public void EndOfVersionApplication(string username, double milliseconds, ConfigurationVersionValidationResults result)
    {
        ArgumentNullException.ThrowIfNull(result);
        var tags = new TagList
        {
            { "user", string.IsNullOrWhiteSpace(username) ? "unknown" : username },
            { "result", result.Succeeded ? "succeeded" : "failed" },
            { "has_errors", result.HasErrors }
        };

        this.versionApplications.Add(1, tags);
        this.versionApplicationDuration.Record(milliseconds, tags);
    }
}
