// Stand-in for the platform: the base of the entities that connect time series to an outside data system.
using System.Runtime.Serialization;

namespace FendaVia.Em2s.TimeSeries;

/// <summary>
/// An entity connecting to an outside data system (historian, SCADA, ...) that feeds time series.
/// </summary>
[DataContract(Name = "DataConnector", Namespace = "http://schemas.fendavia.com/em2s/1.0.0")]
public abstract class DataConnector : EntityBase
{
}
