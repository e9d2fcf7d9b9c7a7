// Stand-in for the platform: the clock, over .NET's system TimeProvider.
namespace FendaVia.Em2s;

/// <summary>
/// <see cref="ITimeService"/> reading the system clock.
/// </summary>
public sealed class TimeService : ITimeService
{
    /// <inheritdoc />
    public DateTime GetCurrentLocalTime() => TimeProvider.System.GetLocalNow().DateTime;
}
