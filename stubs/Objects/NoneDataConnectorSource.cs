// Stand-in for the platform: the source of a time series fed by no data connector.
using System.ComponentModel;
using System.Runtime.Serialization;

namespace FendaVia.Em2s.TimeSeries;

/// <summary>
/// A source reading from no data connector: the values are entered by hand.
/// </summary>
[DataContract(Name = "NoneDataConnectorSource", Namespace = "http://schemas.fendavia.com/em2s/1.0.0")]
[DisplayName("No data connector")]
public class NoneDataConnectorSource : TimeSeriesSource<double>, IDataConnectorTimeSeriesSource
{
    /// <summary>
    /// Gets or sets the value the series holds until another one is entered.
    /// </summary>
    [DataMember]
    [DisplayName("Default value")]
    [DefaultValue(0d)]
    public double? DefaultValue { get; set; }
}
