// Stand-in for the platform: where a time series' values are read from.
using System.Runtime.Serialization;

namespace FendaVia.Em2s.TimeSeries;

/// <summary>
/// The origin of the values of a time series (a data connector, ...).
/// </summary>
/// <typeparam name="T">The value type.</typeparam>
[DataContract(Name = "TimeSeriesSourceOf{0}", Namespace = "http://schemas.fendavia.com/em2s/1.0.0")]
public abstract class TimeSeriesSource<T> : ITimeSeriesSource
{
}
