// Stand-in for the platform's other modules: a plain entity that parents others and holds a time series.
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using FendaVia.Em2s.DataAnnotations;
using FendaVia.Em2s.Metadata;
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Em2s.Sample;

/// <summary>
/// A site: groups stations, pipes and other sites, and measures a flow (a time series created with the site).
/// </summary>
[DataContract(Name = "SampleSite", Namespace = SampleModelResources.DataContractNamespace)]
[LocalizableDisplayName(typeof(SampleModelResources), nameof(SampleModelResources.SampleSite))]
public class SampleSite : EntityBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SampleSite"/> class with an empty flow reference.
    /// </summary>
    public SampleSite()
    {
        this.FlowReference = new EntityReference<ScalarTimeSeries>();
    }

    /// <summary>
    /// The site code (required: a site without code does not validate).
    /// </summary>
    [DataMember]
    [ConfigurationPersistable]
    [Required]
    [LocalizableDisplayName(typeof(SampleModelResources), nameof(SampleModelResources.Code))]
    public string? Code { get; set; }

    /// <summary>
    /// The measured flow; created with the site, in the standard flow quantity.
    /// </summary>
    [StandardQuantity("Flow")]
    public ScalarTimeSeries? Flow
    {
        get => this.FlowReference?.Instance;
        set => (this.FlowReference ??= new EntityReference<ScalarTimeSeries>()).Instance = value;
    }

    /// <summary>
    /// The stored reference behind <see cref="Flow"/> (data member "Flow", required).
    /// </summary>
    [DataMember(Name = "Flow")]
    [ConfigurationPersistable]
    [EntityReferenceRequired]
    [LocalizableDisplayName(typeof(SampleModelResources), nameof(SampleModelResources.Flow))]
    private EntityReference<ScalarTimeSeries> FlowReference { get; set; }
}
