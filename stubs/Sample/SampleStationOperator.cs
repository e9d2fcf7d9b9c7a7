// Stand-in for the platform's other modules: a property another module attaches to stations (who operates them).
using System.Runtime.Serialization;
using FendaVia.Em2s.Metadata;

namespace FendaVia.Em2s.Sample;

/// <summary>
/// The operator of a station, attached to <see cref="SampleStation"/> (in its <see cref="EntityBase.AttachedProperties"/>).
/// </summary>
[DataContract(Name = "SampleStationOperator", Namespace = SampleModelResources.DataContractNamespace)]
[LocalizableDisplayName(typeof(SampleModelResources), nameof(SampleModelResources.SampleStationOperator))]
public class SampleStationOperator : AttachedProperty<SampleStation>
{
    /// <summary>
    /// Gets or sets the name of the operator.
    /// </summary>
    [DataMember]
    [LocalizableDisplayName(typeof(SampleModelResources), nameof(SampleModelResources.Operator))]
    public string? Operator { get; set; }
}
