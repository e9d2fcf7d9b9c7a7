// Stand-in for the platform: a logged, timed operation (start and end entries with the elapsed time).
using System.Diagnostics;
using Microsoft.Extensions.Logging;

namespace FendaVia.Em2s.Extensions;

/// <summary>
/// A timed operation: configure its attributes, <see cref="Begin"/> it, and dispose it to log its duration.
/// </summary>
public sealed class TimedOperation : IDisposable
{
    private readonly ILogger logger;
    private readonly string description;
    private readonly string operationName;
    private readonly Dictionary<string, object?> attributes = new();
    private Stopwatch? stopwatch;

    /// <summary>
    /// Initializes a new instance of the <see cref="TimedOperation"/> class.
    /// </summary>
    public TimedOperation(ILogger logger, string description, string operationName)
    {
        this.logger = logger;
        this.description = description;
        this.operationName = operationName;
    }

    /// <summary>
    /// Adds an attribute logged with the operation.
    /// </summary>
    public TimedOperation WithAttribute(string name, object? value)
    {
        this.attributes[name] = value;
        return this;
    }

    /// <summary>
    /// Starts timing and logs the start.
    /// </summary>
    public TimedOperation Begin()
    {
        this.stopwatch = Stopwatch.StartNew();
        using (this.logger.BeginScope(this.attributes))
        {
            this.logger.LogInformation("{OperationName} started: {Description}", this.operationName, this.description);
        }

        return this;
    }

    /// <summary>
    /// Stops timing and logs the duration.
    /// </summary>
    public void Dispose()
    {
        if (this.stopwatch is null || !this.stopwatch.IsRunning)
        {
            return;
        }

        this.stopwatch.Stop();
        using (this.logger.BeginScope(this.attributes))
        {
            this.logger.LogInformation("{OperationName} ended in {ElapsedMilliseconds} ms: {Description}", this.operationName, this.stopwatch.Elapsed.TotalMilliseconds, this.description);
        }
    }
}
