// Stand-in for the platform: the unit of work over one version of the in-memory configuration store.
using System.Reflection;
using FendaVia.Em2s.Configuration.MultiUser;
using FendaVia.Em2s.Metadata;
using FendaVia.Em2s.Runtime;
using Lordetro.Em2s.Configuration.Common;

namespace FendaVia.Em2s.Configuration;

/// <summary>
/// Unit of work over one <see cref="StoredVersion"/>. Entities handed out are copies tracked by id (the
/// same id gives the same instance); <see cref="SaveChanges"/> stores copies of the added and updated
/// instances, removes the deleted ones and records who changed what.
/// </summary>
internal sealed class ConfigurationRepository : IConfigurationRepository
{
    private readonly ConfigurationStore store;
    private readonly StoredVersion? storedVersion;
    private readonly IConfigurationUserIdentityProvider identityProvider;
    private readonly IConfigurationUserScope userScope;
    private readonly MultiUserConfigurationOptions multiUserOptions;
    private readonly IModelMetadata modelMetadata;
    private readonly IRootServiceProvider rootServiceProvider;
    private readonly Dictionary<Guid, IEntityBase> tracked = new();
    private readonly HashSet<Guid> added = new();
    private readonly HashSet<Guid> updated = new();
    private readonly HashSet<Guid> deleted = new();
    private bool disposed;

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationRepository"/> class.
    /// </summary>
    public ConfigurationRepository(
        ConfigurationStore store,
        StoredVersion? storedVersion,
        IConfigurationUserIdentityProvider identityProvider,
        IConfigurationUserScope userScope,
        MultiUserConfigurationOptions multiUserOptions,
        IModelMetadata modelMetadata,
        IRootServiceProvider rootServiceProvider)
    {
        this.store = store;
        this.storedVersion = storedVersion;
        this.identityProvider = identityProvider;
        this.userScope = userScope;
        this.multiUserOptions = multiUserOptions;
        this.modelMetadata = modelMetadata;
        this.rootServiceProvider = rootServiceProvider;
    }

    /// <inheritdoc />
    public IEntityBase[] Get(ObjectCriteria criteria)
    {
        ArgumentNullException.ThrowIfNull(criteria);
        this.ThrowIfDisposed();

        var conflicted = criteria.Conflicted ? this.GetConflictedIds(criteria.FromAutoConfiguration) : null;
        var results = this.store.Read(_ =>
        {
            var found = new List<IEntityBase>();
            if (this.storedVersion is null)
            {
                return found;
            }

            foreach (var (id, snapshot) in this.storedVersion.Entities)
            {
                if (this.deleted.Contains(id) || (conflicted is not null && !conflicted.Contains(id)))
                {
                    continue;
                }

                // Pending in-memory changes of this unit are what it matches against.
                if (this.tracked.TryGetValue(id, out var trackedEntity))
                {
                    if (Matches(trackedEntity, criteria))
                    {
                        found.Add(trackedEntity);
                    }
                }
                else if (Matches(snapshot, criteria))
                {
                    // Copied under the lock so that a concurrent save cannot change the snapshot being read.
                    found.Add(this.Track(EntitySnapshots.Copy(snapshot)));
                }
            }

            return found;
        });

        // Entities added in this unit and not saved yet are seen too.
        foreach (var id in this.added)
        {
            var entity = this.tracked[id];
            if ((conflicted is null || conflicted.Contains(id)) && Matches(entity, criteria))
            {
                results.Add(entity);
            }
        }

        if (criteria.IncludeEntityReferencesName || criteria.IncludeEntityReferencesDescription || criteria.IncludeEntityReferencesMnemonic
            || criteria.IncludeEntityReferencesOwnerPath || criteria.IncludeEntityReferencesParentName || criteria.IncludeEntityReferenceAdditionalInformation)
        {
            this.FillReferencesInformation(results, criteria);
        }

        return results.ToArray();
    }

    /// <inheritdoc />
    public IEntityBase? Get(Guid id)
    {
        this.ThrowIfDisposed();
        if (this.deleted.Contains(id))
        {
            return null;
        }

        if (this.tracked.TryGetValue(id, out var entity))
        {
            return entity;
        }

        var copy = this.store.Read(_ =>
            this.storedVersion is not null && this.storedVersion.Entities.TryGetValue(id, out var snapshot)
                ? EntitySnapshots.Copy(snapshot)
                : null);
        return copy is null ? null : this.Track(copy);
    }

    /// <inheritdoc />
    public T? Get<T>(Guid id)
        where T : class, IEntityBase
    {
        return this.Get(id) as T;
    }

    /// <inheritdoc />
    public IEntityBase CreateEntity(CreateEntityObjectCriteria criteria)
    {
        ArgumentNullException.ThrowIfNull(criteria);
        this.ThrowIfDisposed();

        var entity = (IEntityBase)Activator.CreateInstance(criteria.Type, nonPublic: true)!;
        if (entity.Id == Guid.Empty)
        {
            entity.Id = Guid.NewGuid();
        }

        entity.ParentId = criteria.ParentId;
        if (criteria.Name is not null)
        {
            entity.Name = criteria.Name;
        }

        return entity;
    }

    /// <inheritdoc />
    public void Add(IEntityBase entity)
    {
        ArgumentNullException.ThrowIfNull(entity);
        this.ThrowIfDisposed();

        if (entity.Id == Guid.Empty)
        {
            entity.Id = Guid.NewGuid();
        }

        var id = entity.Id;
        if (this.deleted.Remove(id))
        {
            // Deleted then added again in the same unit: the new instance replaces the stored one.
            this.updated.Add(id);
            this.tracked[id] = entity;
            return;
        }

        if (this.added.Contains(id) || this.IsStored(id))
        {
            throw new InvalidOperationException($"An entity with id '{id}' already exists in the configuration version.");
        }

        this.added.Add(id);
        this.tracked[id] = entity;
    }

    /// <inheritdoc />
    public void Update(IEntityBase entity)
    {
        ArgumentNullException.ThrowIfNull(entity);
        this.ThrowIfDisposed();

        var id = entity.Id;
        if (this.added.Contains(id))
        {
            this.tracked[id] = entity;
            return;
        }

        if (this.deleted.Contains(id) || !this.IsStored(id))
        {
            throw new InvalidOperationException($"The entity '{id}' does not exist in the configuration version.");
        }

        this.updated.Add(id);
        this.tracked[id] = entity;
    }

    /// <inheritdoc />
    public void Delete(Guid id)
    {
        this.ThrowIfDisposed();

        if (this.added.Remove(id))
        {
            this.tracked.Remove(id);
            return;
        }

        if (this.IsStored(id))
        {
            this.updated.Remove(id);
            this.tracked.Remove(id);
            this.deleted.Add(id);
        }
    }

    /// <inheritdoc />
    public void SaveChanges()
    {
        this.ThrowIfDisposed();
        if (this.added.Count == 0 && this.updated.Count == 0 && this.deleted.Count == 0)
        {
            return;
        }

        var user = this.identityProvider.GetUser();
        var context = this.userScope.Context;
        var now = DateTime.UtcNow;

        this.store.Write(versions =>
        {
            if (this.storedVersion is null || !versions.Contains(this.storedVersion))
            {
                throw new InvalidOperationException("There is no configuration version to save the changes in: create a version first.");
            }

            if (this.storedVersion.Version.EndDate is not null)
            {
                throw new InvalidOperationException($"The configuration version '{this.storedVersion.Version.Name}' is closed: its entities cannot be changed.");
            }

            foreach (var id in this.added)
            {
                if (this.storedVersion.Entities.ContainsKey(id))
                {
                    throw new InvalidOperationException($"An entity with id '{id}' already exists in the configuration version.");
                }
            }

            // All checks are done: from here the changes are applied as one unit.
            foreach (var id in this.added.Concat(this.updated))
            {
                this.Store(id, user, context, now);
            }

            foreach (var id in this.deleted)
            {
                if (this.storedVersion.Entities.Remove(id, out var removed))
                {
                    this.storedVersion.Modifications.Add(new EntityModification(id, removed.GetType(), user.Identity, context, now, null));
                }
            }

            // The entities changed, so the last validation no longer holds.
            this.storedVersion.Version.LastValidationTime = null;
            return 0;
        });

        this.added.Clear();
        this.updated.Clear();
        this.deleted.Clear();
    }

    /// <inheritdoc />
    public IEnumerable<EntityDifferential> GetAllConflictedEntities(bool? fromAutoConfiguration)
    {
        this.ThrowIfDisposed();
        if (!this.multiUserOptions.Enabled || this.storedVersion is null)
        {
            return Array.Empty<EntityDifferential>();
        }

        var identity = this.identityProvider.GetUser().Identity;
        return this.store.Read(_ => EntityConflicts.Find(this.storedVersion, fromAutoConfiguration)
            .Select(conflict => conflict.ToDifferential(this.storedVersion, identity, this.modelMetadata))
            .ToArray());
    }

    /// <inheritdoc />
    public void Dispose()
    {
        // Pending changes are dropped; the tracked copies stay usable by whoever holds them.
        this.added.Clear();
        this.updated.Clear();
        this.deleted.Clear();
        this.tracked.Clear();
        this.disposed = true;
    }

    private static bool Matches(IEntityBase entity, ObjectCriteria criteria)
    {
        if (criteria.ObjectIds.Count > 0 && !criteria.ObjectIds.Contains(entity.Id))
        {
            return false;
        }

        if (criteria.Types.Count > 0 && !criteria.Types.Any(t => t.IsInstanceOfType(entity)))
        {
            return false;
        }

        // Mapping entities are left out of broader searches; a search for mapping types only still gets them.
        if (criteria.IgnoreMappingEntities && entity is AttachedEntityMapping
            && !(criteria.Types.Count > 0 && criteria.Types.All(t => typeof(AttachedEntityMapping).IsAssignableFrom(t))))
        {
            return false;
        }

        if (criteria.FilterByParent && entity.ParentId != criteria.ParentId)
        {
            return false;
        }

        if (criteria.ReferenceId is { } referenceId && !References(entity, referenceId))
        {
            return false;
        }

        foreach (var propertyCriteria in criteria.Properties)
        {
            var property = entity.GetType().GetProperty(propertyCriteria.PropertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (property is null || !propertyCriteria.IsSatisfiedBy(property.GetValue(entity)))
            {
                return false;
            }
        }

        return true;
    }

    private static bool References(IEntityBase entity, Guid referenceId)
    {
        // The parent link is a hierarchy link, not a reference: children are not "referencing" entities.
        return ObjectHelper.GetEntityReferences(entity, ConfigurationPersistableObjectVisitorContext.Instance)
            .Any(p => p.Reference?.Id == referenceId && !(p.Owner is EntityBase owner && ReferenceEquals(p.Reference, owner.ParentReference)));
    }

    private HashSet<Guid> GetConflictedIds(bool? fromAutoConfiguration)
    {
        if (!this.multiUserOptions.Enabled || this.storedVersion is null)
        {
            return new HashSet<Guid>();
        }

        return this.store.Read(_ => EntityConflicts.Find(this.storedVersion, fromAutoConfiguration).Select(c => c.EntityId).ToHashSet());
    }

    private bool IsStored(Guid id)
    {
        return this.store.Read(_ => this.storedVersion?.Entities.ContainsKey(id) == true);
    }

    private void Store(Guid id, ConfigurationUser user, ConfigurationUserContext context, DateTime now)
    {
        var entity = this.tracked[id];
        var snapshot = EntitySnapshots.Copy(entity);
        this.storedVersion!.Entities[id] = snapshot;
        this.storedVersion.Modifications.Add(new EntityModification(id, entity.GetType(), user.Identity, context, now, snapshot));
    }

    private IEntityBase Track(IEntityBase entity)
    {
        entity.VersionId = this.storedVersion?.Version.Id;
        if (entity is EntityBase entityBase)
        {
            entityBase.ServiceProvider = this.rootServiceProvider;
        }

        this.tracked[entity.Id] = entity;
        return entity;
    }

    /// <summary>
    /// Fills the information the criteria ask for on the (non-embedded) references of the entities, from the
    /// referenced entities as this unit sees them.
    /// </summary>
    private void FillReferencesInformation(IEnumerable<IEntityBase> entities, ObjectCriteria criteria)
    {
        this.store.Read(_ =>
        {
            IEntityBase? Find(Guid id)
            {
                if (this.deleted.Contains(id))
                {
                    return null;
                }

                if (this.tracked.TryGetValue(id, out var trackedEntity))
                {
                    return trackedEntity;
                }

                return this.storedVersion is not null && this.storedVersion.Entities.TryGetValue(id, out var snapshot) ? snapshot : null;
            }

            string GetPath(IEntityBase entity)
            {
                var names = new List<string>();
                var seen = new HashSet<Guid>();
                for (var current = entity; current is not null && seen.Add(current.Id); current = current.ParentId is { } parentId ? Find(parentId) : null)
                {
                    names.Add(current.Name ?? current.Id.ToString());
                }

                names.Reverse();
                return string.Join("/", names);
            }

            foreach (var entity in entities)
            {
                foreach (var property in ObjectHelper.GetEntityReferences(entity, ConfigurationPersistableObjectVisitorContext.Instance))
                {
                    if (property.Reference is not EntityReference reference || reference.IsEmbedded || reference.Id is not { } id || Find(id) is not { } target)
                    {
                        continue;
                    }

                    var parent = target.ParentId is { } parentId ? Find(parentId) : null;
                    if (criteria.IncludeEntityReferencesName)
                    {
                        reference.Name = target.Name;
                    }

                    if (criteria.IncludeEntityReferencesDescription)
                    {
                        reference.Description = target.Description;
                    }

                    if (criteria.IncludeEntityReferencesMnemonic)
                    {
                        reference.Mnemonic = target.Mnemonic;
                    }

                    if (criteria.IncludeEntityReferencesParentName)
                    {
                        reference.ParentName = parent?.Name;
                    }

                    if (criteria.IncludeEntityReferencesOwnerPath)
                    {
                        reference.OwnerPath = parent is null ? null : GetPath(parent);
                    }

                    if (criteria.IncludeEntityReferenceAdditionalInformation)
                    {
                        reference.AdditionalInformation = new Dictionary<string, string>(target.AttachedSettings ?? new Dictionary<string, string>());
                    }
                }
            }

            return 0;
        });
    }

    private void ThrowIfDisposed()
    {
        ObjectDisposedException.ThrowIf(this.disposed, this);
    }
}
