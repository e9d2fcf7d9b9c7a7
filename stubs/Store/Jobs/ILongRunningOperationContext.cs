// Stand-in for the platform: what a running long-running job receives (its progress receiver).
namespace Lordetro.Em2s.Configuration.Common;

/// <summary>
/// Context given to the body of a long-running job.
/// </summary>
public interface ILongRunningOperationContext
{
    /// <summary>
    /// Gets the progress receiver (fraction from 0 to 1).
    /// </summary>
    IProgress<decimal> Progress { get; }
}
