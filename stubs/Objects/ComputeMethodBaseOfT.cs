// Stand-in for the platform: how a time series' values of one type are computed.
using System.Runtime.Serialization;

namespace FendaVia.Em2s.TimeSeries;

/// <summary>
/// A way of computing the values of a time series of <typeparamref name="T"/>.
/// </summary>
/// <typeparam name="T">The value type.</typeparam>
[DataContract(Name = "ComputeMethodBaseOf{0}", Namespace = "http://schemas.fendavia.com/em2s/1.0.0")]
public abstract class ComputeMethodBase<T> : ComputeMethodBase
{
}
