// Stand-in for the platform: the clock services read the time from.
namespace FendaVia.Em2s;

/// <summary>
/// Gives the current time.
/// </summary>
public interface ITimeService
{
    /// <summary>
    /// Gets the current local time.
    /// </summary>
    DateTime GetCurrentLocalTime();
}
