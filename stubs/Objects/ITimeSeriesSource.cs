// Stand-in for the platform: marks the objects a time series reads its values from.
namespace FendaVia.Em2s.TimeSeries;

/// <summary>
/// A source of time series values, whatever their type.
/// </summary>
public interface ITimeSeriesSource
{
}
