// Stand-in for the platform: the table of standard quantities, each with a stable id.
using System.Security.Cryptography;
using System.Text;
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Em2s.Configuration.TimeSeries;

/// <summary>
/// <see cref="IStandardQuantityService"/> over a fixed table of standard quantities. Each quantity
/// keeps the same id from one call (and one run) to the next, derived from its name.
/// </summary>
public sealed class StandardQuantityService : IStandardQuantityService
{
    private static readonly IReadOnlyDictionary<string, string> UnitsByQuantity = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        ["Dimensionless"] = string.Empty,
        ["Temperature"] = "°C",
        ["Pressure"] = "bar",
        ["Flow"] = "m3/h",
        ["Volume"] = "m3",
        ["Level"] = "m",
        ["Length"] = "m",
        ["Mass"] = "kg",
        ["Power"] = "kW",
        ["Energy"] = "kWh",
        ["Voltage"] = "V",
        ["Current"] = "A",
        ["Speed"] = "m/s",
        ["Percentage"] = "%",
        ["Duration"] = "s",
    };

    /// <inheritdoc />
    public Quantity GetStandardQuantity(string name)
    {
        if (string.IsNullOrWhiteSpace(name) || !UnitsByQuantity.TryGetValue(name, out var unit))
        {
            throw new ArgumentException($"'{name}' is not a standard quantity. Known ones: {string.Join(", ", UnitsByQuantity.Keys)}.", nameof(name));
        }

        var canonicalName = UnitsByQuantity.Keys.First(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
        return new Quantity
        {
            Id = StableId(canonicalName),
            Name = canonicalName,
            Unit = unit,
        };
    }

    private static Guid StableId(string name)
    {
        var hash = MD5.HashData(Encoding.UTF8.GetBytes("standard-quantity:" + name));
        return new Guid(hash);
    }
}
