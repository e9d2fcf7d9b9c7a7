// Stand-in for the platform: the platform's time series of numbers.
using System.ComponentModel;
using System.Runtime.Serialization;

namespace FendaVia.Em2s.TimeSeries;

/// <summary>
/// A time series of numeric values.
/// </summary>
[DataContract(Name = "ScalarTimeSeries", Namespace = "http://schemas.fendavia.com/em2s/1.0.0")]
[DisplayName("Scalar time series")]
public class ScalarTimeSeries : TimeSeriesBase<double>
{
}
