// Stand-in for the platform: a time series of values of one type, with its quantity and where its values come from.
using System.Runtime.Serialization;

namespace FendaVia.Em2s.TimeSeries;

/// <summary>
/// A time series whose values are of type <typeparamref name="T"/>. Its values come either from a
/// <see cref="Source"/> or from a <see cref="ComputeMethod"/>; its <see cref="Quantity"/> says what
/// they measure.
/// </summary>
/// <typeparam name="T">The value type.</typeparam>
[DataContract(Name = "TimeSeriesBaseOf{0}", Namespace = "http://schemas.fendavia.com/em2s/1.0.0")]
public abstract class TimeSeriesBase<T> : TimeSeriesBase
{
    /// <summary>
    /// Gets or sets the reference to the measured quantity.
    /// </summary>
    [DataMember(Name = "Quantity")]
    public EntityReference<Quantity> QuantityReference { get; set; } = new();

    /// <summary>
    /// Gets or sets the measured quantity (through <see cref="QuantityReference"/>).
    /// </summary>
    [IgnoreDataMember]
    public Quantity? Quantity
    {
        get => this.QuantityReference?.Instance;
        set
        {
            this.QuantityReference ??= new EntityReference<Quantity>();
            this.QuantityReference.Instance = value;
        }
    }

    /// <summary>
    /// Gets the id of the measured quantity, if any.
    /// </summary>
    [IgnoreDataMember]
    public Guid? QuantityId => this.QuantityReference?.Id;

    /// <summary>
    /// Gets or sets where the values are read from; null when they are computed or absent.
    /// </summary>
    [DataMember]
    public TimeSeriesSource<T>? Source { get; set; }

    /// <summary>
    /// Gets or sets how the values are computed; null when they are read or absent.
    /// </summary>
    [DataMember]
    public ComputeMethodBase<T>? ComputeMethod { get; set; }
}
