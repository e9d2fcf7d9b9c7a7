// Stand-in for the platform: a compute method evaluating a formula.
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace FendaVia.Em2s.TimeSeries;

/// <summary>
/// Computes the values of a time series with a formula (see the calculator for its syntax).
/// </summary>
[DataContract(Name = "FormulaComputeMethod", Namespace = "http://schemas.fendavia.com/em2s/1.0.0")]
[DisplayName("Formula")]
public class FormulaComputeMethod : ComputeMethodBase<double>
{
    /// <summary>
    /// Gets or sets the formula.
    /// </summary>
    [DataMember]
    [Required]
    [DisplayName("Formula")]
    public string? Formula { get; set; }
}
