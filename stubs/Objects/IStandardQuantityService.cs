// Stand-in for the platform: gives the standard quantities time series are created with.
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Em2s.Configuration.TimeSeries;

/// <summary>
/// Gives a standard quantity by name (see <see cref="StandardQuantityAttribute"/>).
/// </summary>
public interface IStandardQuantityService
{
    /// <summary>
    /// Gets the standard quantity with the given name; throws <see cref="ArgumentException"/> for an unknown name.
    /// </summary>
    Quantity GetStandardQuantity(string name);
}
