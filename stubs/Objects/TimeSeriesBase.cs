// Stand-in for the platform: the common base of every time series entity.
using System.Runtime.Serialization;

namespace FendaVia.Em2s.TimeSeries;

/// <summary>
/// A time series entity, whatever the type of its values.
/// </summary>
[DataContract(Name = "TimeSeriesBase", Namespace = "http://schemas.fendavia.com/em2s/1.0.0")]
public abstract class TimeSeriesBase : EntityBase
{
}
