// Stand-in for the platform: the metrics exporter of the observability feature, writing each metric point to the log.
using System.Text;
using Microsoft.Extensions.Logging;
using OpenTelemetry;
using OpenTelemetry.Metrics;

namespace Lordetro.Em2s.Application.Observability;

/// <summary>
/// Exports metric points to the log (name, tags, value), one line per point.
/// </summary>
public sealed class LoggingMetricExporter : BaseExporter<Metric>
{
    private readonly ILogger<LoggingMetricExporter> logger;

    /// <summary>
    /// Creates the exporter.
    /// </summary>
    public LoggingMetricExporter(ILogger<LoggingMetricExporter> logger)
    {
        this.logger = logger;
    }

    /// <summary>
    /// Writes every point of the batch to the log.
    /// </summary>
    public override ExportResult Export(in Batch<Metric> batch)
    {
        foreach (var metric in batch)
        {
            foreach (ref readonly var point in metric.GetMetricPoints())
            {
                var tags = new StringBuilder();
                foreach (var tag in point.Tags)
                {
                    tags.Append(tags.Length == 0 ? string.Empty : ", ").Append(tag.Key).Append('=').Append(tag.Value);
                }

                this.logger.LogInformation(
                    "Metric {Meter}/{Name} [{Tags}] = {Value}",
                    metric.MeterName,
                    metric.Name,
                    tags.ToString(),
                    ValueOf(metric.MetricType, point));
            }
        }

        return ExportResult.Success;
    }

    /// <summary>
    /// The value of a point of the instruments the module records (a long counter, a histogram).
    /// </summary>
    private static string ValueOf(MetricType metricType, in MetricPoint point)
    {
        return metricType switch
        {
            MetricType.LongSum => FormattableString.Invariant($"{point.GetSumLong()}"),
            MetricType.Histogram => FormattableString.Invariant($"count {point.GetHistogramCount()}, sum {point.GetHistogramSum()}"),
            _ => metricType.ToString(),
        };
    }
}
