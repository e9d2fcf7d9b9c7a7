// Stand-in for the platform: a physical quantity (with its unit) a time series measures.
using System.ComponentModel;
using System.Runtime.Serialization;

namespace FendaVia.Em2s.TimeSeries;

/// <summary>
/// A measured quantity such as a temperature or a flow, and the unit its values are expressed in.
/// </summary>
[DataContract(Name = "Quantity", Namespace = "http://schemas.fendavia.com/em2s/1.0.0")]
[DisplayName("Quantity")]
public class Quantity : EntityBase
{
    /// <summary>
    /// Gets or sets the unit symbol (e.g. "°C", "m3/h").
    /// </summary>
    [DataMember]
    [DisplayName("Unit")]
    public string? Unit { get; set; }
}
