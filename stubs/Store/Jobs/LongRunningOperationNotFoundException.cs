// Stand-in for the platform: thrown when a long-running job id is unknown (never queued, expired, or of another kind).
namespace Lordetro.Em2s.Configuration.Common;

/// <summary>
/// The long-running job asked for does not exist.
/// </summary>
public class LongRunningOperationNotFoundException : Exception
{
    /// <summary>
    /// Initializes a new instance of the <see cref="LongRunningOperationNotFoundException"/> class.
    /// </summary>
    public LongRunningOperationNotFoundException(Guid jobId)
        : base($"Long-running operation '{jobId}' was not found.")
    {
    }
}
