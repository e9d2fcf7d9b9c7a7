/*
 * Exposes entity reads and writes as JSON strings for callers. Most methods check their arguments
 * with ValidationHelper, delegate to IEntityRepository and serialize the result with the shared
 * Em2sEntitiesJsonSerializer. SaveEntities and ValidateEntities first deserialize the request body
 * into an EntityBase array. Only SaveEntities uses the feature manager and version managers: after
 * a workspace save it either applies a new execution version or discards the current configuration
 * version. Delete, move and duplicate return nothing, and GetReferencingEntities returns the
 * repository object without serializing it.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using Lordetro.Em2s.Configuration.Common;
using Lordetro.Em2s.Configuration.Editing;

namespace Lordetro.Em2s.Configuration.Services;

public class EntitiesControllerService : IMassEditEntitiesControllerService, IEntitiesControllerService
{
    private readonly IConfigurationApplication application;
    private readonly IEntityRepository entityRepository;
    private readonly Em2sEntitiesJsonSerializer serializer;
    private readonly IExecutionVersionManager executionVersionManager;
    private readonly IConfigurationVersionManager configurationVersionManager;
    private readonly Microsoft.FeatureManagement.IFeatureManager featureManager;
    private readonly IConfigurationUserIdentityProvider configurationUserIdentityProvider;

    public EntitiesControllerService(IConfigurationApplication application, IEntityRepository entityRepository,
        Em2sEntitiesJsonSerializer serializer, IExecutionVersionManager executionVersionManager,
        IConfigurationVersionManager configurationVersionManager, Microsoft.FeatureManagement.IFeatureManager featureManager,
        IConfigurationUserIdentityProvider configurationUserIdentityProvider)
    {
        this.application = application;
        this.entityRepository = entityRepository;
        this.serializer = serializer;
        this.executionVersionManager = executionVersionManager;
        this.configurationVersionManager = configurationVersionManager;
        this.featureManager = featureManager;
        this.configurationUserIdentityProvider = configurationUserIdentityProvider;
    }

    /// <summary>
    /// The includevalidationresults flag is passed straight to the repository, which decides
    /// whether each EntityResult carries validation output.
    /// </summary>
    public string GetEntities(EntityQuery query, bool includevalidationresults = false)
    {
        ValidationHelper.IsNotNull(query, null);
        EntityResult[] result = entityRepository.GetEntities(query, includevalidationresults);

        return serializer.WriteJson(result);
    }

    public string CreateObject(CreateObjectInfo info)
    {
        ValidationHelper.IsNotNull(info, null);
        ValidationHelper.IsNotNullOrWhiteSpace(info.DataContractFullName, null);
        object result = entityRepository.CreateObject(info);

        return serializer.WriteJson(result);
    }

    /// <summary>
    /// A workspace save is refused outside stateless mode before anything is saved; otherwise the
    /// workspace step below runs only after the save has returned its results.
    /// </summary>
    public string SaveEntities(string jsonBody, bool fromWorkspace = false, bool validateEntities = true)
    {
        ValidationHelper.IsNotNullOrWhiteSpace(jsonBody, null);
        FendaVia.Em2s.EntityBase[] entities = serializer.ReadJson<FendaVia.Em2s.EntityBase[]>(jsonBody);
        // Workspace edits are refused outside stateless mode, before the entities are saved.
        if (fromWorkspace && !featureManager.IsStatelessFeatureEnabled())
        {
            throw new System.Configuration.ConfigurationErrorsException("You are not supposed to modify workspace entities without being in stateless mode...");
        }

        EntityResult[] result = entityRepository.SaveEntities(entities, validateEntities);

        if (fromWorkspace)
        { 
            // All() is true for an empty result, so a workspace save that returns no entities
            // still applies a new version.
            if (result.All(r => !r.ValidationResults.HasErrors))
            {
                // Blocks on the asynchronous apply, so the JSON is returned only after the version
                // has been applied. The user is read from the identity provider at call time.
                AsyncHelper.RunSynchronously(() => executionVersionManager.ApplyAsync(new ConfigurationVersionApplicationContext() { User = configurationUserIdentityProvider.GetUser() }));
            }
            else
            {
                // If any saved entity has validation errors, nothing is applied and the current
                // configuration version is discarded instead.
                configurationVersionManager.DeleteCurrent();
            }
        }

        return serializer.WriteJson(result);
    }

    public string ValidateEntities(string jsonBody)
    {
        ValidationHelper.IsNotNullOrWhiteSpace(jsonBody, null);
        // Validation runs in memory against the application, and nothing is saved. Each
        // deserialized entity is paired with its own results, in input order.
        List<EntityResult> entitiesValidation = serializer.ReadJson<FendaVia.Em2s.EntityBase[]>(jsonBody)
            .Select(e => new EntityResult(e, e.Validate(application).ToDto())).ToList();

        return serializer.WriteJson(entitiesValidation);
    }

    public string GetCurrentUserConflicts()
    {
        ICollection<EntityDifferential> conflicts = entityRepository.GetCurrentUserConflicts();

        return serializer.WriteJson(conflicts);
    }

    public void DeleteEntities(Guid[] ids)
    {
        ValidationHelper.IsNotNull(ids, null);
        entityRepository.DeleteEntities(ids);
    }

    public void MoveEntities(Guid? parentId, Guid[] ids)
    {
        ValidationHelper.IsNotNull(ids, null);
        entityRepository.MoveEntities(parentId, ids);
    }

    public void DuplicateEntityTree(DuplicationQuery query)
    {
        ValidationHelper.IsNotNull(query, null);
        entityRepository.DuplicateEntityTree(query);
    }

    public EntityDependenciesResult GetReferencingEntities(Guid referenceId)
    {
        // The id is checked with IsValidId instead of a null check, because a Guid cannot be null.
        ValidationHelper.IsValidId(referenceId, null);

        return entityRepository.GetReferencingEntities(referenceId);
    }
}
