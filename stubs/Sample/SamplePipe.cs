// Stand-in for the platform's other modules: an entity drawn as a line on the map (an edge entity).
using System.Runtime.Serialization;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Core.Connectors;
using FendaVia.Em2s.Metadata;
using NetTopologySuite.Geometries;

namespace FendaVia.Em2s.Sample;

/// <summary>
/// A pipe: a line from the entities it comes from to the entities it feeds. The connections are kept
/// as entity references (data members), read through <see cref="PreviousEntities"/> and <see cref="NextEntities"/>;
/// a reference read back from the store without its instance is looked up in the current version through
/// <see cref="EntityBase.ServiceProvider"/>, when the store has set it.
/// </summary>
[DataContract(Name = "SamplePipe", Namespace = SampleModelResources.DataContractNamespace)]
[LocalizableDisplayName(typeof(SampleModelResources), nameof(SampleModelResources.SamplePipe))]
public class SamplePipe : EntityBase, IEdgeEntity
{
    /// <summary>
    /// The line (X = longitude, Y = latitude), or null when not drawn.
    /// </summary>
    [DataMember]
    [LocalizableDisplayName(typeof(SampleModelResources), nameof(SampleModelResources.LineString))]
    public LineString? LineString { get; set; }

    /// <summary>
    /// How the line is drawn, or null for the map's defaults.
    /// </summary>
    [DataMember]
    [LocalizableDisplayName(typeof(SampleModelResources), nameof(SampleModelResources.LineStringVisualOptions))]
    public LineStringVisualOptions? LineStringVisualOptions { get; set; }

    /// <summary>
    /// The entities the pipe comes from.
    /// </summary>
    [System.Text.Json.Serialization.JsonIgnore]
    public ConnectedEntityCollection<EntityBase> PreviousEntities =>
        new ConnectedEntityCollection<EntityBase>(() => this.PreviousEntityReferences ??= new EntityCollection<EntityBase>(), this.FindStoredEntity);

    /// <summary>
    /// The entities the pipe feeds.
    /// </summary>
    [System.Text.Json.Serialization.JsonIgnore]
    public ConnectedEntityCollection<EntityBase> NextEntities =>
        new ConnectedEntityCollection<EntityBase>(() => this.NextEntityReferences ??= new EntityCollection<EntityBase>(), this.FindStoredEntity);

    /// <summary>
    /// The stored references behind <see cref="PreviousEntities"/>.
    /// </summary>
    [DataMember(Name = "PreviousEntities")]
    [LocalizableDisplayName(typeof(SampleModelResources), nameof(SampleModelResources.PreviousEntities))]
    private EntityCollection<EntityBase> PreviousEntityReferences { get; set; } = new EntityCollection<EntityBase>();

    /// <summary>
    /// The stored references behind <see cref="NextEntities"/>.
    /// </summary>
    [DataMember(Name = "NextEntities")]
    [LocalizableDisplayName(typeof(SampleModelResources), nameof(SampleModelResources.NextEntities))]
    private EntityCollection<EntityBase> NextEntityReferences { get; set; } = new EntityCollection<EntityBase>();

    private EntityBase? FindStoredEntity(Guid id)
    {
        if (this.ServiceProvider?.TryGetService(typeof(IConfigurationRepositoriesFactory)) is not IConfigurationRepositoriesFactory repositoriesFactory)
        {
            return null;
        }

        using var repository = repositoriesFactory.CreateConfigurationRepositoryFromCurrentVersion();
        return repository.Get(id) as EntityBase;
    }
}
