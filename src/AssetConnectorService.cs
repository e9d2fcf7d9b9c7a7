using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Extensions;
using FendaVia.Em2s.Metadata;
using FendaVia.Em2s.Runtime;
using Lordetro.Em2s.Application;
using Lordetro.Em2s.Application.BuildingBlocks;
using Lordetro.Em2s.Configuration.Common;
using Lordetro.Em2s.Configuration.Services.Entities;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// 	<para>
/// Surcharge du service <see cref="AssetConnectorService"/>.
/// </para>
/// </summary>
public partial class AssetConnectorService(
	IRootServiceProvider rootServiceProvider,
	ILogger<AssetConnectorService> logger,
	LongRunningQueue longRunningOperationManager,
	IModelMetadata modelMetadata,
	ApplicationStateStore applicationStateStore
)
	: IAssetConnectorService
{
	private const string CacheRegionKey = "AssetConnectorService";

	private readonly IOptions<CacheOptions> cacheOptions = Options.Create(
		new CacheOptions
		{
			EnableCache = true,
			CachedVersionTimeToLive = 6000,
		}
	);

	private readonly LongRunningQueue asynchronousManager = longRunningOperationManager;

	/// <summary>
	/// Attend la fin de la synchronisation.
	/// </summary>
	/// <param name="operation">Job de synchronisation.</param>
	/// <returns>Résultats du job.</returns>
	public LongRunningJobResults<AssetSynchronizationResultDto> SynchronizationWaitEnd(LongRunningJob operation)
	{
		ValidationHelper.IsNotNull(operation);

		return asynchronousManager.Wait<AssetSynchronizationResultDto>(operation.Id);
	}

	/// <summary>
	/// Attend la fin de la synchronisation.
	/// </summary>
	/// <param name="operation">Job de synchronisation.</param>
	/// <returns>Résultats du job.</returns>
	public LongRunningJobResults<ConfirmSynchronizationDto> ConfirmSynchronizationWaitEnd(LongRunningJob operation)
	{
		ValidationHelper.IsNotNull(operation);

		return asynchronousManager.Wait<ConfirmSynchronizationDto>(operation.Id);
	}

	/// <summary>
	/// Lancer une synchronisation.
	/// </summary>
	/// <param name="context">Contexte.</param>
	/// <returns>Job crée.</returns>
	LongRunningJob IAssetConnectorService.Synchronize(AssetConnectorContext context)
	{
		return asynchronousManager.Execute(runnerOperationContext =>
			rootServiceProvider.RunUnderServiceScope(repositoryFactory => Synchronize(context, runnerOperationContext, repositoryFactory))
		);
	}

	/// <summary>
	/// Démarrer une confirmation de synchronisation.
	/// </summary>
	/// <param name="context">Contexte.</param>
	/// <returns>Job crée.</returns>
	LongRunningJob IAssetConnectorService.ConfirmSynchronization(SynchronizationConfirmationContext context)
	{
		return asynchronousManager.Execute(runnerOperationContext =>
			rootServiceProvider.RunUnderServiceScope(repositoryFactory =>
			{
				return ConfirmSynchronization(context, runnerOperationContext, repositoryFactory);
			})
		);
	}

	/// <summary>
	/// Cancel synchronization.
	/// </summary>
	/// <param name="context">synchronization confirmation context.</param>
	public void CancelSynchronization(SynchronizationConfirmationContext context)
	{
		ValidationHelper.IsNotNull(context, nameof(context));

		// Cancelling only drops the cached preview; nothing was written to the configuration
		// before confirmation, so there is nothing to undo.
		RemoveTransaction(context.TransactionId);
	}

	#region Synchronization

	/// <summary>
	/// Création d'un AssetSynchronizationResult sur échec (avec log) de la synchronization.
	/// </summary>
	/// <param name="failMessage">Message de fail.</param>
	/// <returns>Un AssetSynchronizationResult avec le message de fail en Error.</returns>
	private static AssetSynchronizationResult CreateFailedSynchronizationResults(LocalizableString failMessage)
	{
		// A failed result has no entities and no transaction id, so it can never be confirmed.
		var logs = new List<AssetSynchronizationLog> { new(Severity.Error, failMessage, null) };

		return new AssetSynchronizationResult(Guid.Empty, logs);
	}

	/// <summary>
	/// Prépare la liste des entités pour les retourner à l'appelant.
	/// </summary>
	/// <param name="additionalFieldsProvider">Service de traitement des champs additionnels dynamiques.</param>
	/// <param name="entities">Entités à retourner.</param>
	/// <returns>Liste des entités au format pour l'affichage.</returns>
	private IReadOnlyCollection<AssetSynchronizedEntity> CreateAssetSynchronizedEntities(
		IAssetAdditionalFieldsProvider additionalFieldsProvider,
		IEnumerable<IEntityBase> entities
	)
	{
		return
		[
			.. entities.Select(e =>
			{
				var additionalFieldValues = additionalFieldsProvider.GetAdditionalEntityFieldsValues(e);
				return new AssetSynchronizedEntity(
					e.Id,
					modelMetadata.GetDisplayName(e.GetType())!,
					e.Name,
					additionalFieldValues
				);
			}),
		];
	}

	/// <summary>
	/// Prépare la liste des entités pour les retourner à l'appelant.
	/// </summary>
	/// <param name="additionalFieldsProvider">Service de traitement des champs additionnels dynamiques.</param>
	/// <param name="entities">Entités à retourner.</param>
	/// <returns>Liste des entités au format pour l'affichage.</returns>
	private IReadOnlyCollection<AssetSynchronizedEntityWithUpdatedProperties> CreateAssetSynchronizedEntities(
		IAssetAdditionalFieldsProvider additionalFieldsProvider,
		IEnumerable<EntityWithUpdatedInfos> entities
	)
	{
		return
		[
			.. entities.Select(e =>
			{
				var additionalFieldValues = additionalFieldsProvider.GetAdditionalEntityFieldsValues(e.Entity);
				return new AssetSynchronizedEntityWithUpdatedProperties(
					e.Entity.Id,
					modelMetadata.GetDisplayName(e.Entity.GetType())!,
					e.Entity.Name,
					additionalFieldValues,
					e.Changes
				);
			}),
		];
	}

	/// <summary>
	/// Launch synchronization.
	/// </summary>
	/// <param name="context">synchronization context.</param>
	/// <returns>Résultats de synchronisation.</returns>
	private AssetSynchronizationResultDto Synchronize(
		AssetConnectorContext context,
		ILongRunningOperationContext runningOperationContext,
		IConfigurationRepositoriesFactory repositoryFactory
	)
	{
		ValidationHelper.IsNotNull(context);
		try
		{
			using var readRepo = repositoryFactory.CreateConfigurationRepositoryFromCurrentVersion();
			var assetConnector = (IAssetSynchronizationEntity)readRepo.Get(context.AssetConnectorId);
			// A missing connector produces a failed result with an empty transaction id, and
			// nothing is cached.
			if (assetConnector == null)
			{
				var failMessage = LocalizableString.FromFormatCurrentUICulture(
					LocalizableString.FromResource(() => ConfigurationServicesResources.AssetSynchronizationEntityNotFound),
					context.AssetConnectorId
				);

				return new AssetSynchronizationResultDto(CreateFailedSynchronizationResults(failMessage), false) { TransactionId = Guid.Empty };
			}

			// A new transaction id ties this preview to its later confirmation or cancellation and
			// tags the timed operation for tracing.
			var transactionId = Guid.NewGuid();
			AssetSynchronizationResult assetResult;
			AssetProviderSynchronizationResult assets;
			using (
				var synchroProviderOperation = logger
					.CreatedTimedOperation(
						$"asset synchronization entity with type ({assetConnector.GetType().Name!}) synchronization",
						"asset-connector.synchronization"
					)
					.WithAttribute("ConnectorId", context.AssetConnectorId)
					.WithAttribute("TransactionId", transactionId)
					.Begin()
			)
			{
				logger.LogInformation("start asset synchronization...");
				// The connector call is asynchronous but this method runs synchronously inside the
				// long-running job, so it blocks until the provider returns.
				assets = AsyncHelper.RunSynchronously(() => assetConnector.SynchronizeAsync(context));

				logger.LogInformation("start building asset synchronization results...");
				assetResult = BuildAssetSynchronizationResult(assets, readRepo, transactionId);
			}

			// The result is cached under the transaction id so that a later confirmation or
			// cancellation can find it. CachedVersionTimeToLive is read as minutes here, so 6000
			// keeps an unconfirmed preview for 100 hours.
			applicationStateStore.Set(CacheRegionKey, transactionId, assetResult, TimeSpan.FromMinutes(cacheOptions.Value.CachedVersionTimeToLive));

			// CanSynchronize comes from the provider and is passed through as given; the preview
			// is cached whatever its value.
			return new AssetSynchronizationResultDto(assetResult, assets.CanSynchronize) { TransactionId = transactionId };
		}
		#pragma warning disable CA1031
		catch(Exception ex)
		{
			// Any exception is turned into a result carrying one error log, so the caller of the
			// job receives a result and not an exception.
			logger.LogError(
				ex,
				"Asset synchronization has failed with following error message: `{Message}`",
				ex.Message
			);

            return new AssetSynchronizationResultDto(
                new AssetSynchronizationLogDto[] { new(Severity.Error,
                    ex.Message, null)
                }) { TransactionId = Guid.Empty };
        }
		#pragma warning restore CA1031
		finally
		{
			// Progress is always set to 1 in the finally block, whether the synchronization
			// succeeded, failed or found no connector, so the job always finishes.
			runningOperationContext.Progress.Report(1);
		}
	}

	/// <summary>
	/// Build asset synchronization resuts which holds changes to apply to DMs.
	/// </summary>
	/// <param name="assets">The result of the asset synchronization.</param>
	/// <param name="repo">TheDM repository.</param>
	/// <param name="transactionId">The transaction Id.</param>
	/// <returns>The constructed result.</returns>
	private AssetSynchronizationResult BuildAssetSynchronizationResult(
		AssetProviderSynchronizationResult assets,
		IConfigurationRepository repo,
		Guid transactionId
	)
	{
		var logs = BuildAssetSynchronizationLogs(assets);

		var addedEntities = BuildAddedEntities(assets);

		var deletedEntities = BuildDeletedEntities(assets, repo);

		var updatedEntities = BuildUpdatedEntities(assets, repo);

		return new AssetSynchronizationResult(
			transactionId,
			logs,
			addedEntities,
			deletedEntities,
			[.. updatedEntities.Select(x => x.Entity)],
			CreateAssetSynchronizedEntities(assets.AdditionalFieldsProvider, addedEntities),
			CreateAssetSynchronizedEntities(assets.AdditionalFieldsProvider, deletedEntities),
			CreateAssetSynchronizedEntities(assets.AdditionalFieldsProvider, updatedEntities),
			assets.AdditionalFieldsProvider.GetAdditionalEntityFieldsDescriptors(),
			assets.AdditionalFieldsProvider.GetAdditionalLogFieldsDescriptors()
		);
	}

	/// <summary>
	/// Build Asset synchronization result updates.
	/// </summary>
	/// <param name="assets">synchronization result from the provider.</param>
	/// <param name="repo">The repository containing dms to support the conversion for updates.</param>
	/// <returns>Updates.</returns>
	private List<EntityWithUpdatedInfos> BuildUpdatedEntities(
		AssetProviderSynchronizationResult assets,
		IConfigurationRepository repo
	)
	{
		var updatedEntities = new List<EntityWithUpdatedInfos>();
		foreach (var updatedAsset in assets.UpdatedEntities)
		{
			var updated = repo.Get(updatedAsset.Id);
			// Updates pointing at ids absent from the configuration are logged and left out of the
			// preview instead of failing the whole synchronization.
			if (updated == null)
			{
				logger.LogError(
					"Entity '{EntityName}' (id: '{EntityId}') specified for update doesn't exists.",
					updatedAsset.Name,
					updatedAsset.Id
				);
				continue;
			}

			// On identifie les properties modifiées (delta) à partir d'un DeepClone de l'entité historique.
			var storedSnapshot = EntityCloner.DeepCloneByPreservingReferences(updated);
			var propertyChanges = storedSnapshot.GetEntityPropertiesChanges(updatedAsset);
			updatedEntities.Add(new EntityWithUpdatedInfos(updated, [.. propertyChanges]));

			// On applique les modifs aux DMs
			ConfigurationHelper.ApplyDataMemberOrConfigurationPersistableValues(updated, updatedAsset);

			logger.LogInformation(
				"Entity to update: '{EntityName}' of type '{EntityType}' (id: '{EntityId}').",
				updated.Name,
				updated.GetType().FullName,
				updated.Id
			);
		}

		return updatedEntities;
	}

	/// <summary>
	/// Build asset synchronization result deletions.
	/// </summary>
	/// <param name="assets">synchronization result from the provider.</param>
	/// <param name="repo">The repository containing dms to support the conversion for deletions.</param>
	/// <returns>deletions.</returns>
	private List<IEntityBase> BuildDeletedEntities(
		AssetProviderSynchronizationResult assets,
		IConfigurationRepository repo
	)
	{
		var deletedEntities = new List<IEntityBase>();
		foreach (var deletedEntityId in assets.DeletedEntities)
		{
			// Deletions are resolved to stored entities so the preview can show their names and
			// types; unknown ids are skipped.
			var entity = repo.Get(deletedEntityId);
			if (entity == null)
			{
				logger.LogError("Entity with id '{EntityId}' specified for delete doesn't exists.", deletedEntityId);
				continue;
			}
			deletedEntities.Add(entity);
			logger.LogInformation(
				"Entity to delete: '{EntityName}' of '{EntityType}' type (id: '{EntityId}').",
				entity.Name,
				entity.GetType().FullName,
				deletedEntityId
			);
		}

		return deletedEntities;
	}

	/// <summary>
	/// Build asset synchronization result additions.
	/// </summary>
	/// <param name="assets">synchronization result from the provider.</param>
	/// <returns>additions.</returns>
	private List<IEntityBase> BuildAddedEntities(AssetProviderSynchronizationResult assets)
	{
		var addedEntities = new List<IEntityBase>();

		foreach (var assetEntity in assets.AddedEntities)
		{
			addedEntities.Add(assetEntity);
			logger.LogInformation(
				"Entity to add: '{EntityName}' of '{EntityType}' type (id: '{EntityId}').",
				assetEntity.Name,
				assetEntity.GetType().FullName,
				assetEntity.Id
			);
		}

		return addedEntities;
	}

	/// <summary>
	/// Build asset synchronization result log for Synchronization Change.
	/// </summary>
	/// <param name="assets">synchronization result from the provider.</param>
	/// <returns>logs.</returns>
	private List<AssetSynchronizationLog> BuildAssetSynchronizationLogs(AssetProviderSynchronizationResult assets)
	{
		// Every provider message, whatever its severity, is written through LogError; the severity
		// is carried as a field of the message and in the returned log.
		IEnumerable<AssetSynchronizationLog> BuildAssetSynchronizationLog(
			Severity severity,
			IEnumerable<AssetSynchronizationLog> assetSynchronizationLogs
		)
		{
			var logs = new List<AssetSynchronizationLog>();
			foreach (var internalLog in assetSynchronizationLogs)
			{
				if (internalLog.EntityId != null)
				{
					logger.LogError(
						"{Severity} on entity with name : '{EntityName}' and id '{EntityId}' - {Message}",
						severity,
						internalLog.EntityName,
						internalLog.EntityId,
						internalLog.Message
					);
				}
				else
				{
					logger.LogError("Global {Severity} - {Message}", severity, internalLog.Message);
				}
				logs.Add(
					new AssetSynchronizationLog(
						severity,
						internalLog.Message,
						internalLog.EntityId,
						internalLog.EntityName,
						internalLog.AdditionalFieldValues
					)
				);
			}

			return logs;
		}

		var logs = new List<AssetSynchronizationLog>();

		// Logs are ordered errors first, then warnings, then informations.
		logs.AddRange(BuildAssetSynchronizationLog(Severity.Error, assets.Errors));
		logs.AddRange(BuildAssetSynchronizationLog(Severity.Warning, assets.Warnings));
		logs.AddRange(BuildAssetSynchronizationLog(Severity.Information, assets.Informations));

		return logs;
	}

	#endregion Synchronization

	#region Confirmation

	/// <summary>
	/// Launch synchronization validation after confirm
	/// </summary>
	/// <param name="context">The validation and validation context.</param>
	/// <returns>The confirm synchronization result.</returns>
	private ConfirmSynchronizationDto ConfirmSynchronization(
		SynchronizationConfirmationContext context,
		ILongRunningOperationContext runningOperationContext,
		IConfigurationRepositoriesFactory repositoryFactory
	)
	{
		ValidationHelper.IsNotNull(context, nameof(context));

		using var configurationRepository = repositoryFactory.CreateConfigurationRepositoryFromCurrentVersion();
		// On charge le résultat de la synchronisation
		var isFound = applicationStateStore.TryGetValue(CacheRegionKey, context.TransactionId, out AssetSynchronizationResult? assetResult);

		using var confirmOperation = logger
			.CreatedTimedOperation(
				$"confirm asset synchronization transaction with id ({context.TransactionId})",
				"asset-connector.confirm-synchronization"
			)
			.WithAttribute("TransactionId", context.TransactionId)
			.Begin();

		// Garde-fous
		var logs = new List<AssetSynchronizationLogDto>();
		if (!isFound)
		{
			logger.LogError("Synchronization transaction {TransactionId} not found.", context.TransactionId);

			var msg = LocalizableString.FromResource(() => ConfigurationServicesResources.SynchronizationTransactionNotFound);
			logs.Add(
				new AssetSynchronizationLogDto(
					Severity.Error,
					LocalizableString.FromFormatCurrentUICulture(msg, context.TransactionId),
					null
				)
			);

			return new ConfirmSynchronizationDto(false, logs);
		}

		// Additions, updates and deletions are applied in that order, and nothing is persisted
		// until SaveChanges, so a failure in any loop leaves the stored configuration unchanged.
		foreach (var entity in GetEntitiesToAdd(assetResult!, context))
		{
			configurationRepository.Add(entity);

			logger.LogInformation(
				"Entity with type '{EntityType}' and id '{EntityId}' and name '{EntityName}' added.",
				entity.GetType().FullName,
				entity.Id,
				entity.Name
			);
		}

		// Progress is reported as a fraction between 0 and 1: 0.3 after additions, 0.6 after
		// updates, 0.9 after deletions, and 1 once saved.
		runningOperationContext.Progress.Report(0.3m);

		foreach (var entity in GetEntitiesToUpdate(configurationRepository, assetResult!, context))
		{
			configurationRepository.Update(entity);
			logger.LogInformation(
				"Entity with type '{EntityType}' and id '{EntityId}' and name '{EntityName}' updated.",
				entity.GetType().FullName,
				entity.Id,
				entity.Name
			);
		}

		runningOperationContext.Progress.Report(0.6m);

		foreach (var entity in GetEntitiesToDelete(assetResult!, context))
		{
			configurationRepository.Delete(entity.Id);

			logger.LogInformation(
				"Entity with type '{EntityType}' and id '{EntityId}' and name '{EntityName}' deleted.",
				entity.GetType().FullName,
				entity.Id,
				entity.Name
			);
		}

		runningOperationContext.Progress.Report(0.9m);

		// The transaction is removed only after a successful save, so a failed confirmation can be
		// retried with the same transaction id while the cache entry lives.
		configurationRepository.SaveChanges();
		RemoveTransaction(context.TransactionId);
		runningOperationContext.Progress.Report(1);
		return new ConfirmSynchronizationDto(true);
	}

	/// <summary>
	/// Init entities to add.
	/// </summary>
	/// <param name="assetResult">synchronization resuts with all changes to apply to dm. /!\ the result exist only in cache !</param>
	/// <param name="context">context with changes to apply.</param>
	private IEnumerable<IEntityBase> GetEntitiesToAdd(
		AssetSynchronizationResult assetResult,
		SynchronizationConfirmationContext context
	)
	{
		var entities = new List<IEntityBase>();
		// A null or empty selection means nothing of this kind is applied.
		if (context.AddedEntities == null || context.AddedEntities.Length == 0)
		{
			return entities;
		}

		// Only entities that are both in the cached preview and selected by the caller are added;
		// ids the caller sends that are not in the preview are ignored.
		var ids = context.AddedEntities.Select(p => p.EntityID).ToArray();
		foreach (var addedAsset in assetResult.AddedEntities)
		{
			if (ids.Contains(addedAsset.Id))
			{
				entities.Add(addedAsset);
			}
		}

		return entities;
	}

	/// <summary>
	/// Init entities to update.
	/// </summary>
	/// <param name="configurationRepository">Configuration repository used to get updated entity.</param>
	/// <param name="assetResult">synchronization resuts with all changes to apply to dm. /!\ the result exist only in cache !</param>
	/// <param name="context">context with changes to apply.</param>
	private IEnumerable<IEntityBase> GetEntitiesToUpdate(
		IConfigurationRepository configurationRepository,
		AssetSynchronizationResult assetResult,
		SynchronizationConfirmationContext context
	)
	{
		var entities = new List<IEntityBase>();
		if (context.UpdatesEntities == null || context.UpdatesEntities.Length == 0)
		{
			return entities;
		}

		foreach (var updatedAsset in context.UpdatesEntities)
		{
			// The entity is reloaded from the current version, so updates are applied to the
			// stored state at confirmation time and not to the instance held in the cache.
			if (configurationRepository.Get(updatedAsset.EntityID) is not EntityBase storedEntity)
			{
				logger.LogError(
					"Entity with id '{EntityId}' specified for update doesn't exists.",
					updatedAsset.EntityID
				);
				continue;
			}

			// The cached entity already carries the provider values; it is the source the selected
			// properties are copied from.
			if (assetResult.UpdatedEntities.FirstOrDefault(p => p.Id.Equals(updatedAsset.EntityID)) is not IEntityBase cachedEntity)
			{
				logger.LogError(
					"Entity with id '{EntityId}' specified for update doesn't exists in cache.",
					updatedAsset.EntityID
				);
				continue;
			}

			// On applique les modifs aux DMs
			foreach (var propertyToUpdate in updatedAsset.PropertiesToUpdate)
			{
				var memberPath = MemberPath.FromString(propertyToUpdate, cachedEntity.GetType());
				// Paths that name an attached property are handled separately, because the member
				// path has to be resolved on the attached property's type and not on the entity's
				// type.
				if (propertyToUpdate.Contains(nameof(IAttachableEntity.AttachedProperties)))
				{
					var match = GetAttachedPropertiesRegex().Match(propertyToUpdate);
					if (match.Success)
					{
						// The index comes from the property path sent by the caller, so it must be
						// within range in both the cached entity's and the stored entity's
						// AttachedProperties, or the indexer throws.
						var index = int.Parse(match.Groups[1].Value);
						var subPath = propertyToUpdate.Replace(
							$"{nameof(IAttachableEntity.AttachedProperties)}[{index}].",
							string.Empty
						);
						// Only the first bracketed index in the path is used; the sub-path is what
						// remains after removing the "AttachedProperties[n]." prefix, and it is
						// resolved against the attached property's own type.
						var cachedAttachedProperty = (cachedEntity as EntityBase)?.AttachedProperties[index];
						if (cachedAttachedProperty != null)
						{
							var attPath = MemberPath.FromString(subPath, cachedAttachedProperty.GetType());
							var value = attPath.GetValue(cachedAttachedProperty);
							// The value is read from the cached entity and written into the
							// matching attached property of the entity freshly loaded from the
							// repository, so only the properties the user selected are changed.
							var storedAttachedProperty = storedEntity.AttachedProperties[index];
							attPath.SetValue(storedAttachedProperty, value);
						}
					}
				}
				else
				{
					// For ordinary properties the value is copied from the cached entity into the
					// freshly loaded one along the same member path.
					memberPath.SetValue(storedEntity, memberPath.GetValue(cachedEntity));
				}
			}
			entities.Add(storedEntity);
		}

		return entities;
	}

	/// <summary>
	/// Init entities to delete.
	/// </summary>
	/// <param name="assetResult">synchronization resuts with all changes to apply to dm. /!\ the result exist only in cache !</param>
	/// <param name="context">context with changes to apply.</param>
	private IEnumerable<IEntityBase> GetEntitiesToDelete(
		AssetSynchronizationResult assetResult,
		SynchronizationConfirmationContext context
	)
	{
		var entities = new List<IEntityBase>();
		if (context.DeletedEntities == null || context.DeletedEntities.Length == 0)
		{
			return entities;
		}

		// As with additions, deletions are limited to entities present in the cached preview, so
		// the caller cannot delete an id the synchronization did not propose.
		var ids = context.DeletedEntities.Select(p => p.EntityID).ToArray();
		foreach (var entity in assetResult.DeletedEntities)
		{
			if (ids.Contains(entity.Id))
			{
				entities.Add(entity);
			}
		}

		return entities;
	}

	/// <summary>
	/// Remove a transaction from applicationStateStore.
	/// </summary>
	/// <param name="transactionId">The transaction Id <see cref="Guid"/>.</param>
	private void RemoveTransaction(Guid transactionId)
	{
		applicationStateStore.Remove(CacheRegionKey, transactionId);
		logger.LogInformation("Synchronization Transaction with id {TransactionId} removed.", transactionId);
	}

	[GeneratedRegex(@"AttachedProperties\[(\d+)\]", RegexOptions.Compiled)]
	private static partial Regex GetAttachedPropertiesRegex();

	#endregion Confirmation
}
