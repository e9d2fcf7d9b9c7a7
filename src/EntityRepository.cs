/*
 * Serves configuration entities to callers by opening a short-lived configuration repository for
 * each operation and disposing it when the operation ends. Each public operation first sets the
 * user-scope context (content, reading or deletion) and then does one of two things. It either
 * queries through GetEntitiesFromRepository, which turns an EntityCriteria into repository object
 * criteria, or it stages changes through the static SaveEntities helper, which adds or updates
 * each entity and commits once. Creation recursively builds required embedded entities, and
 * deletion removes descendants before their parents. Duplication clones a whole tree and repoints
 * references inside it, and dependency lookup merges stored references with those reported by
 * every registered provider.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Configuration.TimeSeries;
using FendaVia.Em2s.Entities;
using FendaVia.Em2s.Metadata;
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Configuration.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Lordetro.Em2s.Configuration.Services
{
    /// <summary>
    /// Provides methods to manage configuration repository.
    /// </summary>
    public class EntityRepository : IEntityRepository
    {
        /// <summary>
        /// Passed to entity validation when results are requested, and supplies the model used to
        /// convert entity criteria into object criteria.
        /// </summary>
        private readonly IConfigurationApplication application;
        /// <summary>
        /// Resolves data contract names and CLR types to type metadata; an unknown name makes the
        /// public methods throw ArgumentException.
        /// </summary>
        private readonly IModelMetadata modelMetadata;

        /// <summary>
        /// Only used for objects that are not entities; entity defaults come from the repository's
        /// CreateEntity instead.
        /// </summary>
        private readonly IDefaultValueProcessor defaultValueProcessor;

        /// <summary>
        /// Supplies the quantity assigned to new scalar time series whose owning property carries a
        /// StandardQuantityAttribute.
        /// </summary>
        private readonly IStandardQuantityService standardQuantityService;
        private readonly IConfigurationRepositoriesFactory configurationRepositoriesFactory;
        /// <summary>
        /// Every provider is awaited in turn for each entity inspected by GetReferencingEntities,
        /// and their results are appended as dynamic dependencies.
        /// </summary>
        private readonly IEnumerable<IEntityDependenciesProvider> entityDependenciesProviders;
        /// <summary>
        /// Resolves the current version or a version by id before a repository is opened.
        /// </summary>
        private readonly IConfigurationVersionManager configurationVersionManager;
        /// <summary>
        /// Each public method sets a context here before touching a repository; DuplicateEntityTree
        /// switches it from reading to content before it saves.
        /// </summary>
        private readonly IConfigurationUserScope configurationUserScope;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityRepository"/> class.
        /// </summary>
        /// <param name="application">The configuration application.</param>
        public EntityRepository(
            IConfigurationApplication application,
            IModelMetadata modelMetadata,
            IDefaultValueProcessor defaultValueProcessor,
            IStandardQuantityService standardQuantityService,
            IConfigurationRepositoriesFactory configurationRepositoriesFactory,
            IEnumerable<IEntityDependenciesProvider> entityDependenciesProviders,
            IConfigurationVersionManager configurationVersionManager,
            IConfigurationUserScope configurationUserScope)
        {
            this.application = application;
            this.modelMetadata = modelMetadata;
            this.defaultValueProcessor = defaultValueProcessor;
            this.standardQuantityService = standardQuantityService;
            this.configurationRepositoriesFactory = configurationRepositoriesFactory;
            this.entityDependenciesProviders = entityDependenciesProviders;
            this.configurationVersionManager = configurationVersionManager;
            this.configurationUserScope = configurationUserScope;
        }

        /// <summary>
        /// Creates a configuration repository based on the specified version..
        /// </summary>
        /// <param name="versionId">The version identifier.</param>
        /// <returns>A configuration repository.</returns>
        /// <remarks>
        /// If no version identifier is specified, the method instantiate a repository based on the current version. Obtains a new current configuration repository using a configured IConfigurationRepositoriesFactory instance. This repository has to be disposed after its use.
        /// </remarks>
        public IConfigurationRepository CreateConfigurationRepository(int? versionId = default)
        {
            // Stays null when the manager has no current version or no version matches the id, and
            // it is passed on to the factory unchanged.
            ConfigurationVersion? version;

            if (versionId is null)
            {
                version = this.configurationVersionManager.GetCurrent();
            }
            else
            {
                // SingleOrDefault yields null when no version has this id and throws
                // InvalidOperationException if the criteria return more than one version.
                version = this.configurationVersionManager.Get(new ConfigurationVersionCriteria()
                    {
                        VersionId = versionId.Value
                    })
                    .SingleOrDefault();
            }

            return this.configurationRepositoriesFactory.CreateConfigurationRepository(version);
        }

        /// <summary>
        /// Creates object.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <returns>The instantiated object.</returns>
        /// <remarks>If the saveEntityAfterCreate flag is activated, the result contains an object with the following properties: Id and Description. Otherwise, as many properties are set to their default values or null.</remarks>
        public object CreateObject(CreateObjectInfo info)
        {
            // Both the info and its data contract name are required, because the type is resolved
            // from that name before anything else happens.
            ArgumentValidation.IsNotNull(info, nameof(info));
            ArgumentValidation.IsNotNull(info.DataContractFullName, nameof(info.DataContractFullName));

            this.configurationUserScope.SetContext(ConfigurationUserContext.UserContent);

            // The cast to TypeMetadata also yields null when the metadata is of another kind, so
            // that case ends in the same ArgumentException.
            var typeMetadata = this.modelMetadata.GetTypeMetadata(info.DataContractFullName) as TypeMetadata;

            if (typeMetadata is null)
            {
                throw new ArgumentException(StringHelper.FormatCurrentCulture(ConfigurationResources.SpecifiedDataContractDoesNotExists0, info.DataContractFullName));
            }

            // Entity types are created through a repository so the entity gets an id, parent and
            // required children; any other type is just instantiated and given default values.
            if (typeof(EntityBase).IsAssignableFrom(typeMetadata.ClrType))
            {
                // The repository lives until the method returns, so it is still open while the
                // reload below opens a second repository of its own.
                using var configurationRepository = this.CreateConfigurationRepository();
                var newEntity = this.CreateObjectInternal(configurationRepository, info);

                if (!info.SaveEntityAfterCreate)
                {
                    return newEntity;
                }

                // After saving, the entity is read back by id with reference details, so the
                // caller gets the stored form instead of the in-memory instance.
                var entityCriteria = new EntityCriteria()
                {
                    EntityId = newEntity.Id,
                    IncludeEntityReferencesInformation = true
                };
                // The reload uses the repository of the current version because VersionId is not
                // set; SingleOrDefault returns null if nothing with that id is found.
                return this.GetEntitiesFromRepository(entityCriteria).SingleOrDefault();
            }

            // Reached only for non-entity types, which never touch a repository or get saved.
            var instantiatedObject = ReflectionHelper.Instantiate(typeMetadata.ClrType);
            this.SetDefaultValues(instantiatedObject);
            return instantiatedObject;
        }

        /// <summary>
        /// Deletes the entities.
        /// </summary>
        /// <param name="ids">Ids.</param>
        /// <remarks>For each entity id received, its children are also added to the array.</remarks>
        public void DeleteEntities(Guid[] ids)
        {
            ValidationHelper.IsNotNull(ids);

            // The recursive call below sets this context again, which has no further effect
            // because the value is the same.
            this.configurationUserScope.SetContext(ConfigurationUserContext.UserContentDeletion);

            //Ids could be repeated
            var distinctIds = ids.Distinct().ToArray();

            var idsToDelete = new List<Guid>();
            // Selects the data contract names of metadata types named EntityBase, ignoring case,
            // so the child query below matches any entity type; the sequence is evaluated again on
            // each ToArray call.
            var dataContractsFullNames = this.modelMetadata.Types.Where(t => t.Name.Equals(nameof(EntityBase), StringComparison.InvariantCultureIgnoreCase)).Select(t => t.DataContractFullName);

            // Only direct children are gathered here; grandchildren are found when those children
            // go through this same method below.
            foreach (var id in distinctIds)
            {
                //Entity children are identified
                idsToDelete.AddRange(this.GetEntities(new EntityQuery { ParentId = id, DataContractFullNames = dataContractsFullNames.ToArray() }).Select(p => p.Entity.Id));
            }

            // Recursing before the own deletion removes the deepest levels first; for A with child
            // B and grandchild C, C is deleted, then B, then A, each level in its own repository
            // and save.
            if (idsToDelete.Count > 0)
            {
                DeleteEntities(idsToDelete.ToArray());
            }

            // Deduplicated ids avoid deleting the same entity twice within one repository session.
            this.DeleteEntitiesInternal(distinctIds);
        }

        /// <summary>
        /// Deletes the entities.
        /// </summary>
        /// <param name="ids">The ids.</param>
        private void DeleteEntitiesInternal(Guid[] ids)
        {
            ArgumentValidation.IsNotNull(ids);

            using IConfigurationRepository configurationRepository = this.CreateConfigurationRepository();
            //Entities are deleted
            foreach (var entityId in ids)
            {
                configurationRepository.Delete(entityId);
            }

            //Entities are saved

            configurationRepository.SaveChanges();
        }

        /// <summary>
        /// Gets the entities.
        /// </summary>
        /// <param name="query">The entity query parameters.</param>
        /// <param name="includevalidationresults">Indicates whether to include validation results.</param>
        /// <returns>The entities if any.</returns>
        public EntityResult[] GetEntities(EntityQuery query, bool includevalidationresults = false)
        {
            // The query is translated field by field into an EntityCriteria, so a new query option
            // must also be copied here before it has any effect.
            ArgumentValidation.IsNotNull(query, nameof(query));

            this.configurationUserScope.SetContext(ConfigurationUserContext.UserContentReading);

            EntityCriteria entityCriteria = new()
            {
                VersionId = query.VersionId,
                EntityId = query.EntityId,
                ReferenceId = query.ReferenceId,
                IncludeEntityReferencesInformation = query.IncludeEntityReferencesInformation,
                IncludeEntityReferencesAdditionalInformation = query.IncludeEntityReferencesAdditionalInformation
            };

            // The parent filter is set only when a parent id is given; without it, entities under
            // any parent can match.
            if (query.ParentId != null)
            {
                entityCriteria.ParentCriteria = new EntityParentCriteria()
                {
                    ParentId = query.ParentId.Value,
                };
            }

            //Types
            if (query.DataContractFullNames?.Length > 0)
            {
                // Every name must resolve, or the whole query fails with ArgumentException instead
                // of skipping the unknown type.
                foreach (var dataContractFullName in query.DataContractFullNames)
                {
                    var typeMetadata = this.modelMetadata.GetTypeMetadata(dataContractFullName);
                    if (typeMetadata is null)
                    {
                        throw new ArgumentException(StringHelper.FormatCurrentCulture(ConfigurationResources.NoTypeExistWithDataContract0, dataContractFullName));
                    }
                    entityCriteria.Types.Add(typeMetadata.ClrType);
                }
            }

            if (query.Properties?.Length > 0)
            {
                query.Properties
                    .Select(p =>
                    {
                        // Each property filter becomes an Equal match unless the caller asked for
                        // Contains; the name and value are passed through unchanged.
                        return new EntityPropertyCriteria(p.Name, p.UseContainsOperator ? EntityPropertyOperatorCriteria.Contains : EntityPropertyOperatorCriteria.Equal, p.Value);
                    })
                    .ForEach(p => entityCriteria.Properties.Add(p));
            }

            var entities = this.GetEntitiesFromRepository(entityCriteria);

            // Without validation, each entity is wrapped with no validation results.
            if (!includevalidationresults)
            {
                return entities.Select(e => new EntityResult(e)).ToArray();
            }

            var results = new List<EntityResult>();
            foreach (var entity in entities)
            {
                // Validation runs once per entity against the configuration application, and its
                // results are turned into a DTO for the caller.
                var validationResults = entity.Validate(this.application);
                results.Add(new EntityResult(entity, validationResults.ToDto()));
            }

            return results.ToArray();
        }

        /// <summary>
        /// Gets the entities from repository.
        /// </summary>
        /// <param name="criteria">The criteria.</param>
        /// <returns>The entities if any.</returns>
        public EntityBase[] GetEntitiesFromRepository(EntityCriteria criteria)
        {
            // The criteria are checked against model metadata before a repository is opened, so
            // invalid criteria fail without any repository work.
            ArgumentValidation.IsNotNull(criteria, nameof(criteria));

            EntityCriteriaHelper.CheckEntityCriterias(this.modelMetadata, criteria, nameof(criteria));

            // A null VersionId opens the current version; any other value opens that version, as
            // in CreateConfigurationRepository.
            using var configurationRepository = this.CreateConfigurationRepository(criteria.VersionId);
                        
            var configurationCriteria = EntityCriteriaHelper.ConvertToObjectCriteria(this.application.Model, criteria);

            // One flag switches on all five reference detail options (description, mnemonic, name,
            // owner path and parent name); the additional information is a separate flag below.
            if (criteria.IncludeEntityReferencesInformation)
            {
                configurationCriteria.IncludeEntityReferencesDescription = true;
                configurationCriteria.IncludeEntityReferencesMnemonic = true;
                configurationCriteria.IncludeEntityReferencesName = true;
                configurationCriteria.IncludeEntityReferencesOwnerPath = true;
                configurationCriteria.IncludeEntityReferencesParentName = true;
            }

            if (criteria.IncludeEntityReferencesAdditionalInformation)
            {
                configurationCriteria.IncludeEntityReferenceAdditionalInformation = true;
            }

            // ToArray runs the query while the repository is still open, because it is disposed
            // when the method returns; results come back sorted by entity name.
            return configurationRepository.Get(configurationCriteria)
                .Cast<EntityBase>()
                .OrderBy(p => p.Name)
                .ToArray();
        }

        /// <summary>
        /// Moves the entities.
        /// </summary>
        /// <param name="parentId">The parent identifier.</param>
        /// <param name="ids">The ids.</param>
        public void MoveEntities(Guid? parentId, Guid[] ids)
        {
            ArgumentValidation.IsNotNull(ids, nameof(ids));

            // An empty array returns before the context is set or a repository is opened.
            if (ids.Length == 0)
            {
                return;
            }

            this.configurationUserScope.SetContext(ConfigurationUserContext.UserContent);

            using var repository = this.CreateConfigurationRepository();
            // Only entities the repository finds for these ids are updated; ids it does not return
            // are skipped without error.
            ObjectCriteria criteria = new();
            criteria.ObjectIds.AddRange(ids);

            foreach (IEntityBase entity in repository.Get(criteria))
            {
                // A null parent id is stored as is, clearing the parent of every moved entity.
                entity.ParentId = parentId;
                repository.Update(entity);
            }

            // All moves are committed together in one SaveChanges call.
            repository.SaveChanges();
        }

        /// <summary>
        /// Saves the entities.
        /// </summary>
        /// <param name="entities">The entities.</param>
        /// <param name="validateEntities">The validate entities flag.</param>
        /// <returns>The entities result.</returns>
        public EntityResult[] SaveEntities(IEntityBase[] entities, bool validateEntities)
        {
            ArgumentValidation.IsNotNull(entities, nameof(entities));
            // Null items are rejected up front, because the loop below reads each item's id and
            // runtime type.
            ArgumentValidation.AllItemsAreNotNull(entities, nameof(entities));

            this.configurationUserScope.SetContext(ConfigurationUserContext.UserContent);
                        
            var version = this.configurationVersionManager.GetCurrent();

            // Unlike CreateConfigurationRepository, saving requires a current version and throws
            // instead of passing null to the factory.
            if (version is null)
            {
                throw new InvalidOperationException(ConfigurationResourcesUI.NoCurrentVersion);
            }

            // This repository is disposed right after the save, so validation below reads from a
            // new repository of the same version.
            using (var repository = this.configurationRepositoriesFactory.CreateConfigurationRepository(version))
            {
                SaveEntities(repository, entities);
            }

            // Without validation, the caller's own instances come back with an empty error list;
            // the cast requires every item to derive from EntityBase.
            if (!validateEntities)
            {
                return entities
                    .Cast<EntityBase>()
                    .Select(e => new EntityResult(e, new ObjectValidationResultsDto(new ObjectValidationResults(e, Array.Empty<ObjectValidationError>()))))
                    .ToArray();
            }

            // Entities are reloaded by id with full reference details, so validation sees the
            // stored state, including references resolved by the repository.
            using var configurationRepository = this.configurationRepositoriesFactory.CreateConfigurationRepository(version);
                        
            ObjectCriteria criteria = new()
            {
                IncludeEntityReferencesDescription = true,
                IncludeEntityReferencesMnemonic = true,
                IncludeEntityReferencesName = true,
                IncludeEntityReferencesOwnerPath = true,
                IncludeEntityReferencesParentName = true,
                IncludeEntityReferenceAdditionalInformation = true
            };
            
            criteria.ObjectIds.AddRange(entities.Select(e => e.Id));

            // The results follow the order the repository returns, not the order of the input
            // array.
            return configurationRepository.Get(criteria)
                .Cast<EntityBase>()
                .Select(e => new EntityResult(e, e.Validate(this.application).ToDto()))
                .ToArray();
        }

        /// <summary>
        /// Gets the current user conflicts.
        /// </summary>
        /// <returns>The current user conflicts.</returns>
        public ICollection<EntityDifferential> GetCurrentUserConflicts()
        {
            // Read-only context, as the repository is only queried for conflicts here.
            this.configurationUserScope.SetContext(ConfigurationUserContext.UserContentReading);

            using IConfigurationRepository configurationRepository = this.configurationRepositoriesFactory.CreateConfigurationRepositoryFromCurrentVersion();

            // The false argument is passed as is; only conflicts that have a user version are
            // returned, and ToArray runs before the repository is disposed.
            return configurationRepository
                .GetAllConflictedEntities(false)
                .Where(en => en.UserVersion is not null)
                .ToArray();
        }

        /// <summary>
        /// Duplicates the entity tree.
        /// </summary>
        /// <param name="query">The query.</param>
        public void DuplicateEntityTree(DuplicationQuery query)
        {
            // Reading context applies while the tree is loaded and cloned; it is switched to
            // content just before saving.
            this.configurationUserScope.SetContext(ConfigurationUserContext.UserContentReading);

            using IConfigurationRepository configurationRepository = this.CreateConfigurationRepository();
            // Loads the entity with this id and its descendant nodes as a tree from the current
            // version.
            ConfigurationRepositoryExtensions.EntityTree entityTree = configurationRepository.GetEntityTree(query.Id, this.modelMetadata);

            // The mapping goes from each original id to its clone's id and is later used to
            // repoint references that stay inside the duplicated tree.
            List<EntityBase> entitiesToAdd = new();
            Dictionary<Guid, Guid> mapping = new();
            // Passed to the clone helper so ids it assigns to embedded entities are recorded in
            // the same mapping as the node ids.
            void RecordNewId(Guid srcId, Guid dstId, IEntityBase embeddedEntity) => mapping.Add(srcId, dstId);

            // Every node of the tree is cloned, the root included, before any reference is
            // rewritten, so the mapping is complete before it is used.
            foreach (ConfigurationRepositoryExtensions.EntityTreeNode node in entityTree.GetAllNodes())
            {
                EntityBase clone = EntityHelper.Clone<EntityBase>((node.Entity as EntityBase)!, this.modelMetadata, RecordNewId);

                // Only the root gets the duplicated name and an optional new parent; descendants
                // keep their names and relations as cloned.
                if (node.Entity.Id == query.Id)
                {
                    //Rename and change parent are applied to the root element
                    string duplicatedEntityName = string.Format(ConfigurationServicesResources.DuplicatedEntityName, clone.Name);
                    // The duplicated name is built by formatting a resource string with the
                    // original name, using string.Format with its default culture handling.
                    clone.Name = duplicatedEntityName;

                    // The parent is changed only when one is given and it differs from the clone's
                    // current parent, which avoids loading the parent entity needlessly.
                    if (query.ParentId.HasValue && clone.ParentId != query.ParentId)
                    {
                        //New parent is set
                        clone.Parent = configurationRepository.Get<EntityBase>(query.ParentId.Value);
                    }
                }

                // Clones are kept in tree order so they can be saved together below.
                entitiesToAdd.Add(clone);
                mapping.Add(node.Entity.Id, clone.Id);
            }

            //Entities with the new identifiers are updated
            foreach (EntityBase entity in entitiesToAdd)
            {
                // References whose target is not in the mapping keep pointing at the original
                // entity; if a clone refers to a node of the source tree, it is redirected to that
                // node's copy.
                foreach (EntityReferenceProperty entityReferenceProperty in ObjectHelper.GetEntityReferences(entity, ConfigurationPersistableObjectVisitorContext.Instance))
                {
                    if (mapping.TryGetValue(entityReferenceProperty.Reference.Id.GetValueOrDefault(), out Guid newId))
                    {
                        entityReferenceProperty.Reference.Id = newId;
                    }
                }
            }

            this.configurationUserScope.SetContext(ConfigurationUserContext.UserContent);

            // Clones are saved through the same repository that loaded the tree; each clone has a
            // new id, so SaveEntities adds rather than updates it.
            SaveEntities(configurationRepository, entitiesToAdd);
        }

        /// <summary>
        /// Gets the referencing entities.
        /// </summary>
        /// <param name="referenceId">The reference identifier.</param>
        /// <returns>Referencing entities if any.</returns>
        public EntityDependenciesResult GetReferencingEntities(Guid referenceId)
        {
            // Two cases: if the entity exists, its subtree is scanned for references from outside;
            // if not, every entity that still references the id is listed under a fixed label.
            this.configurationUserScope.SetContext(ConfigurationUserContext.UserContentReading);

            var results = new List<EntityDependencyResult>();
            var rootEntity = this.GetEntitiesFromRepository(new EntityCriteria { EntityId = referenceId }).FirstOrDefault();

            if (rootEntity is not null)
            {
                //Entity tree is obtained
                Dictionary<Guid, EntityBase> descendantEntities = this.FindDescendantEntities(referenceId);

                //It is checked the root entity or any of its descendants is referenced by other entity
                AsyncHelper.RunSynchronously(async () =>
                {
                    await this.CreateEntityDependencyResults(rootEntity, referenceId, descendantEntities, results);
                    foreach (var entityInfo in descendantEntities)
                    {
                        await this.CreateEntityDependencyResults(entityInfo.Value, referenceId, descendantEntities, results);
                    }
                });


            }
            else
            {
                //Entity to delete doesn't exist
                EntityBase[] referencingEntitiesResult = this.FindReferencingEntitiesFromRepository(referenceId).ToArray();

                // A set is used here, so elements that compare equal are added once.
                HashSet<EntityDependencyAdditionalResult> referenceElements = new();
                foreach (var referencingEntity in referencingEntitiesResult)
                {
                    TypeMetadata? typeMetadata = this.modelMetadata.GetTypeMetadata(referencingEntity.GetType()) as TypeMetadata;

                    EntityDependencyAdditionalResult result = new(referencingEntity.Id.ToString(), referencingEntity.Name, typeMetadata?.DisplayName, false);
                    referenceElements.Add(result);
                }

                // The fixed label is used as the name because there is no entity to take a name
                // from, and no providers are asked in this case.
                EntityDependencyResult entityDependencyResult = new(referenceId, ConfigurationServicesResources.EntityBeingDeleted, referenceElements, Array.Empty<EntityDependencyAdditionalResult>());
                results.Add(entityDependencyResult);
            }
            // Results are empty when the entity exists and nothing outside its subtree depends on
            // it.
            return new EntityDependenciesResult(results);
        }

        /// <summary>
        /// Builds the create entity object criteria.
        /// </summary>
        /// <param name="createObjectInfo">The create object information.</param>
        /// <param name="typeMetadata">The type metadata.</param>
        /// <returns>The create entity object criteria.</returns>
        private static CreateEntityObjectCriteria BuildCreateEntityObjectCriteria(CreateObjectInfo createObjectInfo, TypeMetadata typeMetadata)
        {
            // The entity name is passed to the creation criteria only when the entity will be
            // saved right away; unsaved entities are created without it.
            if (!createObjectInfo.SaveEntityAfterCreate)
            {
                return new CreateEntityObjectCriteria(typeMetadata.ClrType, createObjectInfo.ParentId);
            }

            return new CreateEntityObjectCriteria(typeMetadata.ClrType, createObjectInfo.ParentId, createObjectInfo.EntityName);
        }

        /// <summary>
        /// Saves the entities.
        /// </summary>
        /// <param name="repository">The configuration repository.</param>
        /// <param name="entities">The entities.</param>
        private static void SaveEntities(IConfigurationRepository repository, IEnumerable<IEntityBase> entities)
        {
            foreach (IEntityBase e in entities)
            {
                // Embedded entities are filled before the entity's data is copied, so their values
                // travel with it.
                e.FillEmbeddedEntities(false);

                ObjectCriteria criteria = new();
                criteria.ObjectIds.Add(e.Id);
                // Looking up by id decides between insert and update; SingleOrDefault throws if
                // the repository returns more than one match.
                IEntityBase? toUpdate = repository.Get(criteria).SingleOrDefault();

                if (toUpdate is null)
                {
                    //Creating
                    IEntityBase newEntity = (IEntityBase)ReflectionHelper.Instantiate(e.GetType());
                    newEntity.Id = e.Id;
                    newEntity.ApplyDataMemberValues(e);

                    repository.Add(newEntity);
                }
                else
                {
                    //Updating
                    toUpdate.ApplyDataMemberValues(e);
                    repository.Update(toUpdate);
                }
            }

            repository.SaveChanges();
        }

        /// <summary>
        /// Tries the get property information.
        /// </summary>
        /// <param name="typeMetadata">The type metadata.</param>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="propertyInfo">The property information.</param>
        /// <returns>True, if found.</returns>
        private static bool TryGetPropertyInfo(TypeMetadata typeMetadata, string memberName, out PropertyInfo? propertyInfo)
        {
            // Matching ignores case, and the first matching property wins when names differ only
            // by case.
            PropertyInfo? property = ReflectionHelper.GetProperties(typeMetadata.ClrType).FirstOrDefault(p => p.Name.Equals(memberName, StringComparison.InvariantCultureIgnoreCase));

            if (property is null)
            {
                propertyInfo = null;
                return false;
            }

            propertyInfo = property;
            return true;
        }

        /// <summary>
        /// Creates the object internal.
        /// </summary>
        /// <param name="repository">The configuration repository.</param>
        /// <param name="info">The information.</param>
        /// <returns>The instantiated object.</returns>
        private IEntityBase CreateObjectInternal(IConfigurationRepository repository, CreateObjectInfo info)
        {
            // The type is resolved again here because this method also runs recursively for
            // required entities with their own CreateObjectInfo.
            TypeMetadata? typeMetadata = this.modelMetadata.GetTypeMetadata(info.DataContractFullName) as TypeMetadata;
            if (typeMetadata is null)
            {
                throw new ArgumentException(StringHelper.FormatCurrentCulture(ConfigurationResources.SpecifiedDataContractDoesNotExists0, info.DataContractFullName));
            }

            // The repository creates the entity from the type, the parent and, when saving, the
            // name; the time-series quantity default is then applied before any save.
            IEntityBase newEntity = repository.CreateEntity(BuildCreateEntityObjectCriteria(info, typeMetadata));
            this.SetDefaultValuesOnScalarTimeSeries(info, newEntity);

            // Unsaved entities are returned without their required embedded entities.
            if (!info.SaveEntityAfterCreate)
            {
                return newEntity;
            }

            //The root entity is saved
            List<IEntityBase> entitiesToSave = new() { newEntity };
            // The root is saved before its required entities are created, so it exists in the
            // repository when they are built.
            EntityRepository.SaveEntities(repository, entitiesToSave);

            if (newEntity is ScalarTimeSeries)
            {
                //No requiredmetadata are defined for timeseries. So, next operations are avoided
                return newEntity;
            }

            //Instantiate and setting required entities
            bool needSaving = false;

            // Each required entity is created by recursing with its own info, so one required
            // entity may itself create and save further required entities.
            foreach (RequiredObjectCreationMetadata requiredObjectCreationMetadata in newEntity.GetRequiredObjectCreationMetadata(typeMetadata))
            {
                IEntityBase embeddedEntity = this.CreateObjectInternal(repository, requiredObjectCreationMetadata.CreateObjectInfo);

                // The embedded entity is stored on the root's property through reflection, then
                // queued so the second save covers both.
                requiredObjectCreationMetadata.PropertyInfo.SetValue(newEntity, embeddedEntity);
                entitiesToSave.Add(embeddedEntity);

                needSaving = true;
            }

            // The root is in the list again; since it was saved above, the second pass updates it
            // with the new references and adds or updates the embedded entities.
            if (needSaving)
            {
                //Embedded entities and main entity are saved
                EntityRepository.SaveEntities(repository, entitiesToSave);
            }

            return newEntity;
        }

        /// <summary>
        /// Sets the default values on scalar time series.
        /// </summary>
        /// <param name="info">The create object information.</param>
        /// <param name="entity">The entity.</param>
        private void SetDefaultValuesOnScalarTimeSeries(CreateObjectInfo info, IEntityBase entity)
        {
            // Any other entity type is left untouched.
            if (entity is not ScalarTimeSeries scalarTimeSeries)
            {
                //Only applied to ScalarTimeSeries
                return;
            }

            // Without both the owner type and member name there is no property to read a standard
            // quantity from, so nothing is set.
            if (string.IsNullOrEmpty(info.OwnerDataContractFullName) || string.IsNullOrEmpty(info.MemberName))
            {
                return;
            }

            TypeMetadata? typeMetadata = this.modelMetadata.GetTypeMetadata(info.OwnerDataContractFullName) as TypeMetadata;
            if (typeMetadata is null)
            {
                throw new ArgumentException(StringHelper.FormatCurrentCulture(ConfigurationResources.SpecifiedDataContractDoesNotExists0, info.OwnerDataContractFullName));
            }

            // The member is looked up on the owner type, case-insensitively, through
            // TryGetPropertyInfo.
            if (!EntityRepository.TryGetPropertyInfo(typeMetadata, info.MemberName, out PropertyInfo? propertyInfo))
            {
                throw new ArgumentException(StringHelper.FormatCurrentCulture(ConfigurationResources.SpecifiedDataContractDoesNotExists0, info.MemberName, info.OwnerDataContractFullName));
            }

            // The attribute is looked up with inheritance enabled; a property without it leaves
            // the quantity unset.
            StandardQuantityAttribute? attribute = propertyInfo.GetCustomAttribute<StandardQuantityAttribute>(true);

            if (attribute is null)
            {
                return;
            }

            // The first EntityReference<Quantity> instance on the series stands in for its
            // quantity; a reference that already has an id is kept.
            EntityReference<Quantity>? quantityEntityReference = scalarTimeSeries.GetPropertiesInstances<EntityReference<Quantity>>().FirstOrDefault();
            if (quantityEntityReference is null || quantityEntityReference.Id != null)
            {
                return;
            }

            // The attribute's quantity key is resolved by the service and cast to Quantity, which
            // throws if the service returns another type.
            scalarTimeSeries.Quantity = (Quantity)this.standardQuantityService.GetStandardQuantity(attribute.Quantity);
        }

        /// <summary>
        /// Sets the default values.
        /// </summary>
        /// <param name="instantiatedObject">The instantiated object to be initialized.</param>
        private void SetDefaultValues(object instantiatedObject)
        {
            this.defaultValueProcessor.ApplyDefaultValues(instantiatedObject);
        }

        /// <summary>
        /// Finds the referencing entities.
        /// </summary>
        /// <param name="referenceId">The reference identifier.</param>
        /// <returns>List of referencing entities.</returns>
        private IEnumerable<EntityBase> FindReferencingEntitiesFromRepository(Guid referenceId)
        {
            // Uses the ReferenceId filter, so each returned entity holds a reference to the given
            // id; ToList runs the query at once.
            EntityCriteria criteria = new();
            criteria.ReferenceId = referenceId;

            return this.GetEntitiesFromRepository(criteria).ToList();
        }

        /// <summary>
        /// Finds the descendant entities.
        /// </summary>
        /// <param name="entityId">The entity identifier.</param>
        /// <returns>Recursive children if any.</returns>
        private Dictionary<Guid, EntityBase> FindDescendantEntities(Guid entityId)
        {
            // Filled depth first, one repository query per visited entity; for A with children B
            // and C, where B has child D, B, D and C are added and A is not.
            var descendants = new Dictionary<Guid, EntityBase>();

            void FindDescendantEntitiesRecursivelyFromRepository(Guid parentEntityId)
            {
                var criteria = new EntityCriteria();
                criteria.ParentCriteria = new EntityParentCriteria { ParentId = parentEntityId };
                // Restricting to EntityBase includes every entity type among the children.
                criteria.Types.Add(typeof(EntityBase));

                var children = this.GetEntitiesFromRepository(criteria);
                foreach (var child in children)
                {
                    // TryAdd keeps the first instance if the same id is returned again, instead of
                    // throwing on a duplicate key.
                    descendants.TryAdd(child.Id, child);

                    FindDescendantEntitiesRecursivelyFromRepository(child.Id);
                }
            }

            FindDescendantEntitiesRecursivelyFromRepository(entityId);

            return descendants;
        }

        /// <summary>
        /// Creates the entity dependency results.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="referenceId">The reference identifier.</param>
        /// <param name="descendantEntities">The descendant entities.</param>
        /// <param name="results">The results.</param>
        private async Task CreateEntityDependencyResults(EntityBase entity, Guid referenceId, Dictionary<Guid, EntityBase> descendantEntities, List<EntityDependencyResult> results)
        {
            HashSet<EntityDependencyAdditionalResult> referenceElements = new();
            // Finds the entities that reference this entity, whether it is the root or one of its
            // descendants.
            var referencingEntitiesResult = this.FindReferencingEntitiesFromRepository(entity.Id);

            foreach (var referencingEntity in referencingEntitiesResult)
            {
                // References from the root being checked or from its own descendants are internal
                // to the subtree and are skipped.
                if (referenceId != referencingEntity.Id && !descendantEntities.ContainsKey(referencingEntity.Id))
                {
                    //Descendants are not added
                    TypeMetadata? typeMetadata = this.modelMetadata.GetTypeMetadata(referencingEntity.GetType()) as TypeMetadata;
                    var result = new EntityDependencyAdditionalResult(referencingEntity.Id.ToString(), referencingEntity.Name, typeMetadata?.DisplayName, false);
                    referenceElements.Add(result);
                }
            }

            var dynamicResults = new List<EntityDependencyAdditionalResult>();

            // Providers are awaited one after another, and all their elements are kept, even if
            // they repeat.
            foreach (var provider in this.entityDependenciesProviders)
            {
                var runtimeElements = await provider.GetDependenciesAsync(entity);
                dynamicResults.AddRange(runtimeElements);
            }

            // An entity gets a result entry only if it has at least one external or dynamic
            // dependency.
            if (referenceElements.Any() || dynamicResults.Any())
            {
                EntityDependencyResult entityDependencyResult = new(entity.Id, entity.Name, referenceElements, dynamicResults);
                results.Add(entityDependencyResult);
            }
        }
    }
}
