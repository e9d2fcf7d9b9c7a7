// Stand-in for the platform: the state of a long-running job.
namespace Lordetro.Em2s.Configuration.Common;

/// <summary>
/// State of a long-running job.
/// </summary>
public enum LongRunningJobStatus
{
    /// <summary>The job is running.</summary>
    Running,

    /// <summary>The job ended and returned its result.</summary>
    Completed,

    /// <summary>The job ended with an exception.</summary>
    Failed,
}
