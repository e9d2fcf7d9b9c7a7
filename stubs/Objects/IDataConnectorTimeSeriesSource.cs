// Stand-in for the platform: marks the time series sources fed through a data connector.
namespace FendaVia.Em2s.TimeSeries;

/// <summary>
/// A time series source whose values come through a data connector (or, for
/// <see cref="NoneDataConnectorSource"/>, through none).
/// </summary>
public interface IDataConnectorTimeSeriesSource : ITimeSeriesSource
{
}
