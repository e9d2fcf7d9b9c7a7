// Stand-in for the platform: the version lifecycle (create, close, reopen, validate, delete) over the in-memory store.
using FendaVia.Em2s.Configuration.MultiUser;
using FendaVia.Em2s.Metadata;
using Lordetro.Em2s.Configuration.Common;
using Microsoft.Extensions.Logging;

namespace FendaVia.Em2s.Configuration;

/// <summary>
/// Scoped <see cref="IConfigurationVersionManager"/> over <see cref="ConfigurationStore"/>.
/// </summary>
internal sealed class ConfigurationVersionManager : IConfigurationVersionManager
{
    private readonly ConfigurationStore store;
    private readonly IConfigurationApplication application;
    private readonly IConfigurationUserIdentityProvider identityProvider;
    private readonly IModelMetadata modelMetadata;
    private readonly ILogger<ConfigurationVersionManager> logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationVersionManager"/> class.
    /// </summary>
    public ConfigurationVersionManager(
        ConfigurationStore store,
        IConfigurationApplication application,
        IConfigurationUserIdentityProvider identityProvider,
        IModelMetadata modelMetadata,
        ILogger<ConfigurationVersionManager> logger)
    {
        this.store = store;
        this.application = application;
        this.identityProvider = identityProvider;
        this.modelMetadata = modelMetadata;
        this.logger = logger;
    }

    /// <inheritdoc />
    public ConfigurationVersion[] Get(ConfigurationVersionCriteria criteria)
    {
        ArgumentNullException.ThrowIfNull(criteria);
        return this.store.Read(versions => versions
            .Where(v => criteria.VersionId is null || v.Version.Id == criteria.VersionId)
            .OrderBy(v => v.Version.Id)
            .Select(v => v.Version.Copy())
            .ToArray());
    }

    /// <inheritdoc />
    public ConfigurationVersion? GetCurrent()
    {
        return this.store.Read(versions => ConfigurationStore.Current(versions)?.Version.Copy());
    }

    /// <inheritdoc />
    public void Create(ConfigurationVersion version)
    {
        ArgumentNullException.ThrowIfNull(version);
        if (!version.IsNew)
        {
            throw new InvalidOperationException($"The configuration version '{version.Name}' is already created.");
        }

        if (string.IsNullOrWhiteSpace(version.Name))
        {
            throw new ArgumentException("A configuration version needs a name.", nameof(version));
        }

        this.store.Write(versions =>
        {
            if (ConfigurationStore.Current(versions) is { } current)
            {
                throw new InvalidOperationException($"The current configuration version '{current.Version.Name}' must be closed before a new version is created.");
            }

            var previous = ConfigurationStore.Last(versions);

            // The new version starts with deep copies of the previous version's entities.
            var entities = previous is null
                ? new Dictionary<Guid, IEntityBase>()
                : previous.Entities.ToDictionary(p => p.Key, p => EntitySnapshots.Copy(p.Value));

            version.Id = (previous?.Version.Id ?? 0) + 1;
            version.StartDate = DateTime.UtcNow;
            version.EndDate = null;
            version.PreviousId = previous?.Version.Id;
            version.IsLinkedToSimulations = false;
            version.LastValidationTime = null;
            versions.Add(new StoredVersion(version.Copy(), entities));
            return 0;
        });

        this.logger.LogInformation("Configuration version {VersionId} '{VersionName}' created.", version.Id, version.Name);
    }

    /// <inheritdoc />
    public void Update(ConfigurationVersion version)
    {
        ArgumentNullException.ThrowIfNull(version);
        this.store.Write(versions =>
        {
            var stored = ConfigurationStore.Find(versions, version.Id)
                ?? throw new InvalidOperationException($"Configuration version '{version.Id}' does not exist.");
            stored.Version.Name = version.Name;
            stored.Version.Description = version.Description;
            return 0;
        });
    }

    /// <inheritdoc />
    public ConfigurationVersionValidationResults CloseCurrent(ConfigurationVersionClosingOptions options)
    {
        ArgumentNullException.ThrowIfNull(options);
        var current = this.GetStoredCurrent();
        var results = this.Validate(current, options.Progress, force: false);
        if (results.HasErrors)
        {
            this.logger.LogWarning("Configuration version {VersionId} not closed: {FailuresCount} validation failure(s).", results.VersionId, results.FailuresCount);
            return results;
        }

        results.Succeeded = this.store.Write(versions =>
        {
            if (ConfigurationStore.Current(versions) != current)
            {
                return false;
            }

            current.Version.EndDate = DateTime.UtcNow;
            return true;
        });

        return results;
    }

    /// <inheritdoc />
    public ConfigurationVersionValidationResults ValidateCurrent(ConfigurationVersionValidationOptions options)
    {
        ArgumentNullException.ThrowIfNull(options);
        var results = this.Validate(this.GetStoredCurrent(), options.Progress, options.Force);
        results.Succeeded = !results.HasErrors;
        return results;
    }

    /// <inheritdoc />
    public ConfigurationVersion OpenLast()
    {
        return this.store.Write(versions =>
        {
            var last = ConfigurationStore.Last(versions)
                ?? throw new InvalidOperationException("There is no configuration version to open.");
            if (last.Version.EndDate is null)
            {
                throw new InvalidOperationException($"The configuration version '{last.Version.Name}' is already open.");
            }

            if (last.Version.IsLinkedToSimulations)
            {
                throw new InvalidOperationException($"The configuration version '{last.Version.Name}' has been run: it cannot be opened again.");
            }

            last.Version.EndDate = null;
            return last.Version.Copy();
        });
    }

    /// <inheritdoc />
    public void DeleteCurrent()
    {
        this.store.Write(versions =>
        {
            var current = ConfigurationStore.Current(versions)
                ?? throw new InvalidOperationException("There is no current configuration version to delete.");
            versions.Remove(current);
            return 0;
        });
    }

    /// <inheritdoc />
    public UserModificationStats GetUserModificationStats()
    {
        var identity = this.identityProvider.GetUser().Identity;
        return this.store.Read(versions =>
        {
            var stats = new UserModificationStats { UserName = identity };
            var current = ConfigurationStore.Current(versions);
            if (current is null)
            {
                return stats;
            }

            stats.VersionId = current.Version.Id;
            var lastChangeByEntity = current.Modifications
                .Where(m => m.UserIdentity == identity)
                .GroupBy(m => m.EntityId)
                .Select(g => g.Last())
                .ToArray();
            stats.ModifiedEntitiesCount = lastChangeByEntity.Length;
            foreach (var group in lastChangeByEntity.GroupBy(m => this.GetTypeName(m.EntityType)))
            {
                stats.ModificationsByEntityType[group.Key] = group.Count();
            }

            return stats;
        });
    }

    /// <summary>
    /// Validates every entity of a stored version. Unless <paramref name="force"/> is set, a version validated
    /// without failures since its last change is not validated again.
    /// </summary>
    internal ConfigurationVersionValidationResults Validate(int versionId, IProgress<decimal>? progress, bool force)
    {
        var stored = this.store.Read(versions => ConfigurationStore.Find(versions, versionId))
            ?? throw new InvalidOperationException($"Configuration version '{versionId}' does not exist.");
        return this.Validate(stored, progress, force);
    }

    private ConfigurationVersionValidationResults Validate(StoredVersion stored, IProgress<decimal>? progress, bool force)
    {
        var (versionId, entities, changeCount, entityCount) = this.store.Read(_ => (
            stored.Version.Id,
            force || stored.Version.LastValidationTime is null ? stored.Entities.Values.Select(EntitySnapshots.Copy).ToArray() : null,
            stored.Modifications.Count,
            stored.Entities.Count));

        if (entities is null)
        {
            progress?.Report(1m);
            return new ConfigurationVersionValidationResults(versionId, entityCount, Array.Empty<ObjectValidationResults>());
        }

        var withErrors = new List<ObjectValidationResults>();
        for (var i = 0; i < entities.Length; i++)
        {
            if (entities[i] is EntityBase entity)
            {
                var entityResults = entity.Validate(this.application);
                if (entityResults.Errors.Any())
                {
                    withErrors.Add(entityResults);
                }
            }

            progress?.Report((decimal)(i + 1) / entities.Length);
        }

        var results = new ConfigurationVersionValidationResults(versionId, entities.Length, withErrors);
        if (!results.HasErrors)
        {
            // Recorded only when nothing changed in the version while it was being validated.
            this.store.Write(_ =>
            {
                if (stored.Modifications.Count == changeCount)
                {
                    stored.Version.LastValidationTime = DateTime.UtcNow;
                }

                return 0;
            });
        }

        progress?.Report(1m);
        return results;
    }

    private StoredVersion GetStoredCurrent()
    {
        return this.store.Read(ConfigurationStore.Current)
            ?? throw new InvalidOperationException("There is no current configuration version.");
    }

    private string GetTypeName(Type type)
    {
        return this.modelMetadata.GetTypeMetadata(type)?.DataContractFullName ?? type.FullName ?? type.Name;
    }
}
