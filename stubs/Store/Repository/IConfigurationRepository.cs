// Stand-in for the platform: a unit of work over the entities of one configuration version.
namespace FendaVia.Em2s.Configuration;

/// <summary>
/// Unit of work over the entities of one configuration version. Reads see the version as stored
/// plus this unit's own pending changes; <see cref="SaveChanges"/> commits them; disposing discards
/// whatever was not saved.
/// </summary>
public interface IConfigurationRepository : IDisposable
{
    /// <summary>
    /// Gets the entities matching the criteria.
    /// </summary>
    IEntityBase[] Get(ObjectCriteria criteria);

    /// <summary>
    /// Gets an entity by id, or null.
    /// </summary>
    IEntityBase? Get(Guid id);

    /// <summary>
    /// Gets an entity of type <typeparamref name="T"/> by id, or null.
    /// </summary>
    T? Get<T>(Guid id)
        where T : class, IEntityBase;

    /// <summary>
    /// Creates a new entity (not added: add it to store it).
    /// </summary>
    IEntityBase CreateEntity(CreateEntityObjectCriteria criteria);

    /// <summary>
    /// Adds an entity.
    /// </summary>
    void Add(IEntityBase entity);

    /// <summary>
    /// Marks an entity as updated; its state is stored on <see cref="SaveChanges"/>.
    /// </summary>
    void Update(IEntityBase entity);

    /// <summary>
    /// Deletes an entity (unknown ids are ignored).
    /// </summary>
    void Delete(Guid id);

    /// <summary>
    /// Commits the pending changes.
    /// </summary>
    void SaveChanges();

    /// <summary>
    /// Gets the multi-user conflicts of the current user.
    /// </summary>
    /// <param name="fromAutoConfiguration">True: only conflicts with an automatic configuration change; false: only
    /// conflicts between users; null: both.</param>
    IEnumerable<EntityDifferential> GetAllConflictedEntities(bool? fromAutoConfiguration);
}
