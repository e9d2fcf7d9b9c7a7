// Stand-in for the platform's other modules: an entity placed on the map (a localizable entity).
using System.Runtime.Serialization;
using FendaVia.Em2s.Metadata;
using Lordetro.Em2s;

namespace FendaVia.Em2s.Sample;

/// <summary>
/// A station: a point asset with a geographic location.
/// </summary>
[DataContract(Name = "SampleStation", Namespace = SampleModelResources.DataContractNamespace)]
[LocalizableDisplayName(typeof(SampleModelResources), nameof(SampleModelResources.SampleStation))]
public class SampleStation : EntityBase, ILocalizableEntity
{
    /// <summary>
    /// Where the station stands, or null when not placed.
    /// </summary>
    [DataMember]
    [LocalizableDisplayName(typeof(SampleModelResources), nameof(SampleModelResources.Location))]
    public Location? Location { get; set; }
}
