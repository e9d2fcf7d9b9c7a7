// Stand-in for the platform: what waiting for a long-running job returns.
namespace Lordetro.Em2s.Configuration.Common;

/// <summary>
/// Results of an ended long-running job.
/// </summary>
/// <typeparam name="T">The type of the job's result.</typeparam>
public class LongRunningJobResults<T>
{
    /// <summary>
    /// Gets or sets the job identifier.
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// Gets or sets the job status.
    /// </summary>
    public LongRunningJobStatus Status { get; set; }

    /// <summary>
    /// Gets or sets the last progress the job reported (fraction from 0 to 1).
    /// </summary>
    public decimal Progress { get; set; }

    /// <summary>
    /// Gets or sets the job's result (default when it failed).
    /// </summary>
    public T? Results { get; set; }

    /// <summary>
    /// Gets or sets the error message when the job failed.
    /// </summary>
    public string? Error { get; set; }

    /// <summary>
    /// Gets or sets when the job was queued.
    /// </summary>
    public DateTime StartTime { get; set; }

    /// <summary>
    /// Gets or sets when the job ended.
    /// </summary>
    public DateTime? EndTime { get; set; }
}
