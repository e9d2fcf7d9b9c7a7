// Stand-in for the platform: runs long jobs on the thread pool, keyed by id, and lets callers wait for their results.
using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;

namespace Lordetro.Em2s.Configuration.Common;

/// <summary>
/// Queue of long-running jobs. Each job runs on its own task; its results are kept so that callers
/// can wait for them.
/// </summary>
public class LongRunningQueue
{
    private readonly ConcurrentDictionary<Guid, JobEntry> jobs = new();
    private readonly ILogger<LongRunningQueue>? logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="LongRunningQueue"/> class.
    /// </summary>
    /// <param name="logger">The logger, or null.</param>
    public LongRunningQueue(ILogger<LongRunningQueue>? logger)
    {
        this.logger = logger;
    }

    /// <summary>
    /// Queues a job and returns its handle at once.
    /// </summary>
    /// <typeparam name="T">The type of the job's result.</typeparam>
    /// <param name="job">The job body.</param>
    public LongRunningJob Execute<T>(Func<ILongRunningOperationContext, T> job)
    {
        ArgumentNullException.ThrowIfNull(job);

        var entry = new JobEntry(Guid.NewGuid(), typeof(T), DateTime.UtcNow);
        this.jobs[entry.Id] = entry;
        this.logger?.LogInformation("Long-running job {JobId} queued ({ResultType}).", entry.Id, typeof(T).Name);

        _ = Task.Run(() =>
        {
            try
            {
                var result = job(entry);
                entry.Complete(result);
                this.logger?.LogInformation("Long-running job {JobId} completed.", entry.Id);
            }
            catch (Exception ex)
            {
                entry.Fail(ex);
                this.logger?.LogError(ex, "Long-running job {JobId} failed: {Message}", entry.Id, ex.Message);
            }
        });

        return new LongRunningJob { Id = entry.Id, StartTime = entry.StartTime };
    }

    /// <summary>
    /// Blocks until the job ends and returns its results.
    /// </summary>
    /// <typeparam name="T">The type of the job's result.</typeparam>
    /// <param name="id">The job identifier.</param>
    /// <exception cref="LongRunningOperationNotFoundException">No job of result type <typeparamref name="T"/> has this id.</exception>
    public LongRunningJobResults<T> Wait<T>(Guid id)
    {
        if (!this.jobs.TryGetValue(id, out var entry) || !typeof(T).IsAssignableFrom(entry.ResultType))
        {
            throw new LongRunningOperationNotFoundException(id);
        }

        entry.Ended.Wait();

        return new LongRunningJobResults<T>
        {
            Id = entry.Id,
            Status = entry.Status,
            Progress = entry.LastProgress,
            Results = entry.Result is T value ? value : default,
            Error = entry.Error,
            StartTime = entry.StartTime,
            EndTime = entry.EndTime,
        };
    }

    /// <summary>
    /// State of one job; also the context handed to the job body.
    /// </summary>
    private sealed class JobEntry : ILongRunningOperationContext, IProgress<decimal>
    {
        public JobEntry(Guid id, Type resultType, DateTime startTime)
        {
            this.Id = id;
            this.ResultType = resultType;
            this.StartTime = startTime;
        }

        public Guid Id { get; }

        public Type ResultType { get; }

        public DateTime StartTime { get; }

        public ManualResetEventSlim Ended { get; } = new(false);

        public LongRunningJobStatus Status { get; private set; } = LongRunningJobStatus.Running;

        public object? Result { get; private set; }

        public string? Error { get; private set; }

        public DateTime? EndTime { get; private set; }

        public decimal LastProgress { get; private set; }

        IProgress<decimal> ILongRunningOperationContext.Progress => this;

        public void Report(decimal value)
        {
            this.LastProgress = Math.Clamp(value, 0m, 1m);
        }

        public void Complete(object? result)
        {
            this.Result = result;
            this.Status = LongRunningJobStatus.Completed;
            this.LastProgress = 1m;
            this.End();
        }

        public void Fail(Exception exception)
        {
            this.Error = exception.GetBaseException().Message;
            this.Status = LongRunningJobStatus.Failed;
            this.End();
        }

        private void End()
        {
            this.EndTime = DateTime.UtcNow;
            this.Ended.Set();
        }
    }
}
