// Stand-in for the platform's other modules: an entity drawn as a line on the map (an edge entity).
using System.Runtime.Serialization;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Core.Connectors;
using FendaVia.Em2s.Metadata;
using Microsoft.Extensions.DependencyInjection;
using NetTopologySuite.Geometries;

namespace FendaVia.Em2s.Sample;

/// <summary>
/// A pipe: a line from the entities it comes from to the entities it feeds. The connections are kept
/// as entity references (data members), read through <see cref="PreviousEntities"/> and <see cref="NextEntities"/>;
/// a reference read back from the store without its instance is looked up in the pipe's version through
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
        // Looked up in the version the pipe was read from (the current one when unknown), in a scope of its own.
        return this.ServiceProvider?.RunUnderServiceScope<IServiceProvider, EntityBase?>(services =>
        {
            var repositoriesFactory = services.GetRequiredService<IConfigurationRepositoriesFactory>();
            var version = this.VersionId is { } versionId
                ? services.GetRequiredService<IConfigurationVersionManager>().Get(new ConfigurationVersionCriteria { VersionId = versionId }).SingleOrDefault()
                : null;
            using var repository = version is null
                ? repositoriesFactory.CreateConfigurationRepositoryFromCurrentVersion()
                : repositoriesFactory.CreateConfigurationRepository(version);
            return repository.Get(id) as EntityBase;
        });
    }
}
