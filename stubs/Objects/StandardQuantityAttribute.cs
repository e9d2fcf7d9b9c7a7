// Stand-in for the platform: names the standard quantity a time series member measures.
namespace FendaVia.Em2s.TimeSeries;

/// <summary>
/// Put on an entity's time series reference: a series created for that member takes this standard quantity.
/// </summary>
[AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
public sealed class StandardQuantityAttribute : Attribute
{
    /// <summary>
    /// Initializes a new instance of the <see cref="StandardQuantityAttribute"/> class.
    /// </summary>
    public StandardQuantityAttribute(string quantity)
    {
        this.Quantity = quantity;
    }

    /// <summary>
    /// Gets the standard quantity name (see <c>IStandardQuantityService</c>).
    /// </summary>
    public string Quantity { get; }
}
