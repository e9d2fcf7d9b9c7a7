// Stand-in for the platform: the clock, over .NET's TimeProvider.
namespace FendaVia.Em2s;

/// <summary>
/// <see cref="ITimeService"/> reading a <see cref="TimeProvider"/> (the system clock unless one is given).
/// </summary>
public sealed class TimeService : ITimeService
{
    private readonly TimeProvider timeProvider;

    /// <summary>
    /// Initializes a new instance of the <see cref="TimeService"/> class.
    /// </summary>
    public TimeService(TimeProvider? timeProvider = null)
    {
        this.timeProvider = timeProvider ?? TimeProvider.System;
    }

    /// <inheritdoc />
    public DateTime GetCurrentLocalTime() => this.timeProvider.GetLocalNow().DateTime;
}
