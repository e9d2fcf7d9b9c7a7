// Stand-in for the platform: how a time series' values are computed.
using System.Runtime.Serialization;

namespace FendaVia.Em2s.TimeSeries;

/// <summary>
/// A way of computing the values of a time series, whatever their type.
/// </summary>
[DataContract(Name = "ComputeMethodBase", Namespace = "http://schemas.fendavia.com/em2s/1.0.0")]
public abstract class ComputeMethodBase
{
}
