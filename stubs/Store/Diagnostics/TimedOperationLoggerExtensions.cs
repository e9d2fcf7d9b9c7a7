// Stand-in for the platform: creates timed operations on a logger.
using Microsoft.Extensions.Logging;

namespace FendaVia.Em2s.Extensions;

/// <summary>
/// Logger extensions for timed operations.
/// </summary>
public static class TimedOperationLoggerExtensions
{
    /// <summary>
    /// Creates a timed operation (not started yet) logged through <paramref name="logger"/>.
    /// </summary>
    /// <param name="logger">The logger.</param>
    /// <param name="description">What the operation does.</param>
    /// <param name="operationName">A short, stable operation name.</param>
    public static TimedOperation CreatedTimedOperation(this ILogger logger, string description, string operationName)
    {
        ArgumentNullException.ThrowIfNull(logger);
        return new TimedOperation(logger, description, operationName);
    }
}
