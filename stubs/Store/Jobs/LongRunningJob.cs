// Stand-in for the platform: the handle of a job queued on the long-running queue.
namespace Lordetro.Em2s.Configuration.Common;

/// <summary>
/// Handle of a long-running job; clients post it back to wait for the job's results.
/// </summary>
public class LongRunningJob
{
    /// <summary>
    /// Gets or sets the job identifier.
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// Gets or sets when the job was queued.
    /// </summary>
    public DateTime StartTime { get; set; }
}
