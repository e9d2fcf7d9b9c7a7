// Stand-in for the platform: runs asynchronous work from synchronous code.
namespace FendaVia.Em2s;

/// <summary>
/// Runs a task to its end on the thread pool and hands its result (or first exception) back.
/// </summary>
public static class AsyncHelper
{
    /// <summary>
    /// Runs the asynchronous work and waits for it.
    /// </summary>
    public static void RunSynchronously(Func<Task> work)
    {
        ArgumentNullException.ThrowIfNull(work);
        Task.Run(work).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Runs the asynchronous work, waits for it and returns its result.
    /// </summary>
    public static TResult RunSynchronously<TResult>(Func<Task<TResult>> work)
    {
        ArgumentNullException.ThrowIfNull(work);
        return Task.Run(work).GetAwaiter().GetResult();
    }
}
