/*
 * Serves bulk editing of scalar double time series under a hierarchy node. FindAsync walks every
 * descendant entity, matches each entity's time-series reference properties against the series
 * stored as its children, and turns each match into a row through the mapper. SaveAsync applies a
 * batch in a fixed order: deletions (persisted on their own), then detaching, then updating or
 * creating. Parents loaded by detach and upsert share one EntityDescriptorsByIdCache, so every
 * reference edit lands on the same in-memory parent and is saved with the upserted series in one
 * SaveEntities call. Reference slots are keyed by the dotted property path that both find and save
 * build the same way.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Core;
using FendaVia.Em2s.Metadata;
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Configuration.Common;
using Lordetro.Em2s.Configuration.Services.BulkEdition.Models;
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;

namespace Lordetro.Em2s.Configuration.Services.BulkEdition;

/// <summary>
/// The Bulk edition TimeSeries Controller Service to apply a crud on entities times series per type pass.
/// </summary>
public class BulkEditionTimeSeriesControllerService
{
	private readonly IModelMetadata modelMetadata;
	private readonly BulkEditionTimeSeriesMapper timeSeriesMapper;
	private readonly BulkEditionTimeSeriesMetadataService timeSeriesMetadataService;
	private readonly IEntityRepository entityRepository;
	private readonly BulkEditionHierarchyEntityProvider hierarchyEntityProvider;

	public BulkEditionTimeSeriesControllerService(
		IModelMetadata modelMetadata,
		BulkEditionTimeSeriesMapper timeSeriesMapper,
		BulkEditionTimeSeriesMetadataService timeSeriesMetadataService,
		IEntityRepository entityRepository,
		BulkEditionHierarchyEntityProvider hierarchyEntityProvider)
	{
		this.modelMetadata = modelMetadata;
		this.timeSeriesMapper = timeSeriesMapper;
		this.timeSeriesMetadataService = timeSeriesMetadataService;
		this.entityRepository = entityRepository;
		this.hierarchyEntityProvider = hierarchyEntityProvider;
	}

	public Task<BulkEditionTimeSeriesMetadataResponse> GetMetadataAsync(CancellationToken cancellationToken)
	{
		// Completes synchronously by wrapping the metadata service result in a finished task; the
		// cancellation token is not consulted.
		return Task.FromResult(timeSeriesMetadataService.GetMetadata());
	}

	public async Task<BulkEditionTimeSeriesFindResponse> FindAsync(BulkEditionTimeSeriesFindRequest query, CancellationToken cancellationToken)
	{
		var rows = new List<BulkEditionTimeSeriesRow>();

		// Results come from a ConcurrentBag filled by parallel chunks, so row order does not
		// follow entity or property order.
		foreach (var (parent, rowMetadata, timeSeriesType, entityProperties) in await FindAllAsync(query, cancellationToken))
		{
			// Deconstruction is positional: parent receives the result's TimeSeries, rowMetadata
			// its Metadata, timeSeriesType the owning entity's type metadata and entityProperties
			// the additional properties; TimeSeries is null for an empty reference slot, and both
			// metadata values are null for series no property references.
			var row = timeSeriesMapper.ConvertToRow(parent, rowMetadata, timeSeriesType, entityProperties);
			rows.Add(row);
		}

		return new BulkEditionTimeSeriesFindResponse { Rows = rows };
	}

	public Task<BulkEditionTimeSeriesSaveResponse> SaveAsync(BulkEditionTimeSeriesSaveRequest request, CancellationToken cancellationToken)
	{
		// Resolving the type first makes an invalid type name throw before anything is deleted or
		// saved.
		var timeSeriesType = GetTimeSeriesTypeMetadata(request.TimeSeriesTypeName);
		// Shared by detach and upsert so a parent touched by both is loaded once and all reference
		// changes accumulate on that one instance.
		var entityDescriptorsById = new EntityDescriptorsByIdCache();

		// DeleteTimeSeries uses its own cache and persists its changes itself, before the detach
		// and upsert steps run.
		DeleteTimeSeries(request.Deleted);
		DetachTimeSeries(request.Detached, entityDescriptorsById);

		// Joins the standalone series from upsert with every parent cached by detach or upsert;
		// for example, creating one standalone series under parent P gives [newSeries, P], while
		// an embedded series reaches the store only through its parent.
		var toSave = UpsertTimeSeries(request.Updated, timeSeriesType, entityDescriptorsById).Cast<IEntityBase>().Concat(entityDescriptorsById.Select(entityDescriptor => entityDescriptor.Entity)).ToArray();

		if (toSave.Any())
		{
			entityRepository.SaveEntities(toSave, true);
		}

		return Task.FromResult(new BulkEditionTimeSeriesSaveResponse());
	}

	private async Task<IEnumerable<ScalarTimeSeriesSearchResult>> FindAllAsync(BulkEditionTimeSeriesFindRequest query, CancellationToken cancellationToken)
	{
		var results = new ConcurrentBag<ScalarTimeSeriesSearchResult>();

		var entities = await hierarchyEntityProvider.GetAllDescendentEntitiesAsync(query.ParentTypeName, query.HierarchyNodeId, cancellationToken);
		var timeSeriesType = GetTimeSeriesTypeMetadata(query.TimeSeriesTypeName);
		// Includes EntityReference<T> for the requested type and each derived type, so a property
		// typed with a subclass also matches; type X with one derived type Y gives
		// [EntityReference<X>, EntityReference<Y>].
		var timeSeriesReferenceTypes = new List<Type> { typeof(EntityReference<>).MakeGenericType(timeSeriesType.ClrType), };

		timeSeriesReferenceTypes.AddRange(timeSeriesType.DerivedTypes.Select(timeSeriesDerivedType => typeof(EntityReference<>).MakeGenericType(timeSeriesDerivedType.ClrType)));
		// Chunk size is max(ceil(n / 15), 25): 100 entities give max(7, 25) = 25, so 4 chunks;
		// 1000 give max(67, 25) = 67, so 15 chunks.
		Parallel.ForEach(entities.Chunk(Math.Max((int)Math.Ceiling(entities.Length / 15.0), 25)), chunk =>
		{
			foreach (var entity in chunk)
			{

				var entityProperties = timeSeriesMapper.GetEntitiesAdditionalProperties(entity);
				// Cancellation is checked once per entity, after its additional properties were
				// read and before its children are queried.
				cancellationToken.ThrowIfCancellationRequested();

				foreach (var result in FindChildren(entity, timeSeriesType, timeSeriesReferenceTypes.ToArray(), entityProperties))
				{
					// A ConcurrentBag is used because several chunks add results at the same time.
					results.Add(result);
				}
			}
		});
		// Parallel.ForEach blocks until every chunk is done, so the bag is complete here; the only
		// awaited step is the entity lookup.
		return results;
	}

	/// <summary>
	/// Lazy iterator yielding one result per matching reference slot on the parent, then one per
	/// stored child series no slot points at.
	/// </summary>
	private IEnumerable<ScalarTimeSeriesSearchResult> FindChildren(EntityBase parentEntity, TypeMetadata timeSeriesType, Type[] timeSeriesReferenceTypes, IReadOnlyCollection<BulkEditionReferenceEntityPropertyValue> entityProperties)
	{
		var entityCriteria = new EntityCriteria
		{
			Types = { timeSeriesType.DataContractFullName },
			ParentCriteria = new EntityParentCriteria { ParentId = parentEntity.Id },
			IncludeEntityReferencesInformation = true
		};

		// All stored children of the requested type under this parent, keyed by id for lookup
		// while walking the references.
		var childrenById = entityRepository.GetEntitiesFromRepository(entityCriteria).ToDictionary(entity => entity.Id);

		// Covers the parent's own persisted properties, nested objects and attached properties.
		var entityReferences = ExtractEntityReferences(parentEntity);
		var parentEntityType = GetParentEntityTypeMetadata(parentEntity.GetType());
		var referencedSeriesIds = new HashSet<Guid>();

		foreach (var entityReference in entityReferences)
		{
			// Matching uses the runtime type of the reference value; a null reference fails
			// IsInstanceOfType and is skipped.
			if (timeSeriesReferenceTypes.Any(timeSeriesReferenceType => timeSeriesReferenceType.IsInstanceOfType(entityReference.EntityReference)))
			{
				var referenceMetadata = new BulkEditionTimeSeriesReferenceMetadata
				{
					EntityId = parentEntity.Id,
					EntityName = parentEntity.Name,
					EntityType = parentEntityType.DisplayName,
					IsEmbedded = entityReference.EntityReference.IsEmbedded,
					PropertyName = entityReference.PropertyMetadata.DisplayName,
					PropertyPath = entityReference.PropertyPath,
				};

				// An empty slot still yields a row, carrying the reference metadata and no series.
				if (entityReference.EntityReference.Id == null)
				{
					yield return new ScalarTimeSeriesSearchResult(null, referenceMetadata, parentEntityType, entityProperties);
				}
				else
				{
					var entityReferenceId = entityReference.EntityReference.Id.Value;

					// Recorded so the final loop does not emit this child a second time.
					referencedSeriesIds.Add(entityReferenceId);

					if (childrenById.TryGetValue(entityReferenceId, out var child))
					{
						yield return new ScalarTimeSeriesSearchResult((TimeSeriesBase<double>)child, referenceMetadata, parentEntityType, entityProperties);
					}
					// IsEmbedded is returned only for contained entities, directly from db content
					else if (entityReference.EntityReference.IsEmbedded)
					{
						// We can extract members return by the GetEntitiesFromRepository
						child = entityReference.EntityReference.Instance as TimeSeriesBase<double>;

						// The as cast gives null for an instance that is not a double series,
						// which yields a row with no series.
						yield return new ScalarTimeSeriesSearchResult((TimeSeriesBase<double>)child, referenceMetadata, parentEntityType, entityProperties);
					}
					else
					{
						// We need to query the database for this specific entity in order to retrieve the expected Name, Id and the Quantity of the referenced entity
						child = entityRepository.GetEntitiesFromRepository(new EntityCriteria
						{
							EntityId = entityReferenceId,
							IncludeEntityReferencesInformation = true
						}).FirstOrDefault();

						// FirstOrDefault gives null when the referenced entity is not found, which
						// yields a row with no series.
						yield return new ScalarTimeSeriesSearchResult((TimeSeriesBase<double>)child, referenceMetadata, parentEntityType, entityProperties);
					}
				}
			}
		}
		// Retrieve time series that do not have a row
		foreach (var child in childrenById.Values)
		{
			// if the rows already exist
			if (referencedSeriesIds.Contains(child.Id))
			{
				continue;
			}

			// Children no property references are returned with null reference metadata and null
			// entity type.
			yield return new ScalarTimeSeriesSearchResult((TimeSeriesBase<double>)child, null, null, entityProperties);
		}
	}

	private TypeMetadata GetTimeSeriesTypeMetadata(string timeSeriesTypeName)
	{
		var typeMetadata = modelMetadata.GetTypeMetadata(timeSeriesTypeName) as TypeMetadata;

		// Only concrete types assignable to TimeSeriesBase<double> pass; unknown names also throw.
		if (typeMetadata == null
			|| !typeof(TimeSeriesBase<double>).IsAssignableFrom(typeMetadata.ClrType)
			|| typeMetadata.IsAbstract)
		{
			throw new ArgumentException($"Query {timeSeriesTypeName} doesn't represent a concrete time series class.");
		}

		return typeMetadata;
	}

	private TypeMetadata GetParentEntityTypeMetadata(Type parentEntityType)
	{
		var typeMetadata = modelMetadata.GetTypeMetadata(parentEntityType) as TypeMetadata;

		// Missing metadata counts as abstract through the ?? true fallback, so it also throws.
		if (typeMetadata?.IsAbstract ?? true)
		{
			throw new ArgumentException($"Query {parentEntityType} doesn't represent a concrete entity class.");
		}

		return typeMetadata;
	}

	/// <summary>
	/// Own properties get paths such as "Member"; attached properties are prefixed with their CLR
	/// type name and a dot, such as "AttachedType.Member".
	/// </summary>
	private IEnumerable<EntityReferenceDescriptor> ExtractEntityReferences(EntityBase instance)
	{
		foreach (var entityReference in ExtractObjectReferences(instance))
		{
			yield return entityReference;
		}

		foreach (var attachedProperty in instance.AttachedProperties)
		{
			foreach (var entityReference in ExtractObjectReferences(attachedProperty, attachedProperty.GetType().Name + @"."))
			{
				yield return entityReference;
			}
		}
	}

	/// <summary>
	/// Recursive walk over properties that have a data member name, are configuration-persistable
	/// and are neither value types nor strings; a reference property such as Series inside a nested
	/// Settings object gets the path "Settings.Series", and collection properties are not entered.
	/// </summary>
	private IEnumerable<EntityReferenceDescriptor> ExtractObjectReferences(object instance, string propertyPath = "")
	{
		var typeMetadata = modelMetadata.GetTypeMetadata(instance.GetType());

		foreach (var property in typeMetadata.Properties.Where(p => !string.IsNullOrEmpty(p.DataMemberName)))
		{
			var propertyClrType = property.Type.ClrType;

			if (property.IsConfigurationPersistable && !propertyClrType.IsValueType && propertyClrType != typeof(string))
			{
				if (property.IsEntityReference)
				{
					// The descriptor is yielded even when the property holds no reference, so the
					// null value is kept.
					var entityReference = property.GetValue(instance) as IEntityReference;
					yield return new EntityReferenceDescriptor(typeMetadata, property, entityReference, propertyPath + property.DataMemberName);
				}
				else if (!typeof(System.Collections.IEnumerable).IsAssignableFrom(property.Type.ClrType))
				{
					var value = property.GetValue(instance);

					if (value != null)
					{
						foreach (var entityReference in ExtractObjectReferences(value, propertyPath + property.DataMemberName + "."))
						{
							yield return entityReference;
						}
					}
				}
			}
		}
	}

	private void DeleteTimeSeries(IReadOnlyCollection<BulkEditionTimeSeriesRowKey>? deleted)
	{
		// Null and empty collections both end here.
		if (!deleted?.Any() ?? true)
		{
			// no timeseries to delete
			return;
		}

		// A separate cache from SaveAsync's, so parents changed here are saved within this method.
		var entityDescriptorsById = new EntityDescriptorsByIdCache();
		var entityIds = new HashSet<Guid>();

		foreach (var timeSeries in deleted)
		{
			if (timeSeries.ReferenceMetadata?.IsEmbedded ?? false)
			{
				// delete embedded timeser by detaching it from the parent entity
				var entityReferenceDescriptor = GetEntityReferenceDescriptor(timeSeries.ReferenceMetadata, entityDescriptorsById);

				// An embedded series has no entity of its own and is removed by clearing the
				// instance on its parent's reference; standalone series are collected for deletion
				// by id.
				entityReferenceDescriptor.EntityReference.Instance = null;
			}
			else
			{
				entityIds.Add(timeSeries.Id);
			}
		}

		if (entityDescriptorsById.Cache.Any())
		{
			// Save modified entities
			var entities = entityDescriptorsById.Select(entityDescriptor => entityDescriptor.Entity).ToArray();

			// Parents are saved before the deletions; DeleteEntities is still called with an empty
			// set when every deleted series was embedded.
			entityRepository.SaveEntities(entities, true);
		}

		// delete entities
		entityRepository.DeleteEntities([.. entityIds]);
	}

	private void DetachTimeSeries(IReadOnlyCollection<BulkEditionTimeSeriesRowKey>? detached, EntityDescriptorsByIdCache entityDescriptorsById)
	{
		if (!detached?.Any() ?? true)
		{
			// no timeseries to detach
			return;
		}

		foreach (var timeSeries in detached)
		{
			// Parents loaded here stay in the shared cache and are saved later by SaveAsync.
			var entityReferenceDescriptor = GetEntityReferenceDescriptor(timeSeries.ReferenceMetadata, entityDescriptorsById);

			if (entityReferenceDescriptor.EntityReference.IsEmbedded)
			{
				// An embedded series exists only inside its parent, so unlinking it is rejected.
				throw new ArgumentException("Embedded time series can't be detached from an entity.");
			}

			// Only the link is cleared; the series entity itself stays stored.
			entityReferenceDescriptor.EntityReference.Id = null;
		}
	}

	/// <summary>
	/// Rows with an Id update a standalone series (loaded and collected) or an embedded one (mapped
	/// in place, saved through its cached parent); rows without an Id but with reference metadata
	/// create a series; rows with neither are ignored.
	/// </summary>
	private IReadOnlyCollection<TimeSeriesBase<double>> UpsertTimeSeries(IReadOnlyCollection<BulkEditionTimeSeriesRow>? updated, TypeMetadata timeSeriesType, EntityDescriptorsByIdCache entityDescriptorsById)
	{
		if (!updated?.Any() ?? true)
		{
			// no timeseries to update
			return Array.Empty<TimeSeriesBase<double>>();
		}

		var upserted = new List<TimeSeriesBase<double>>();

		foreach (var timeSeriesRow in updated)
		{
			// Update existing timeseries
			if (timeSeriesRow.Id != null)
			{
				// Manage timeseries stored as their own entity
				if (timeSeriesRow.ReferenceMetadata?.IsEmbedded != true)
				{
					// First throws when no entity of the requested type has this id.
					var timeSeriesEntity = entityRepository.GetEntitiesFromRepository(new EntityCriteria { EntityId = timeSeriesRow.Id, Types = { timeSeriesType.DataContractFullName }, IncludeEntityReferencesInformation = true }).First() as TimeSeriesBase<double>;

					timeSeriesMapper.UpdateFromRow(timeSeriesEntity, timeSeriesRow);
					upserted.Add(timeSeriesEntity);
				}
				// Manage embedded timeseries
				else
				{
					// Embedded TimeSeries update

					var entityReferenceDescriptor = GetEntityReferenceDescriptor(timeSeriesRow.ReferenceMetadata, entityDescriptorsById);
					var entityReferenceId = entityReferenceDescriptor.EntityReference.Id;

					// The row must target the series currently held in that slot.
					if (entityReferenceId != timeSeriesRow.Id)
					{
						throw new ArgumentException($"The entity reference is already associated. [{timeSeriesRow.ReferenceMetadata.EntityId}] => [{timeSeriesRow.ReferenceMetadata.PropertyPath}] => [{entityReferenceDescriptor.EntityReference.Id}]");
					}

					var timeSeriesEntity = entityReferenceDescriptor.EntityReference.Instance as TimeSeriesBase<double>;
					// The parent value is cleared before mapping for an embedded series.
					var rowWithoutParent = timeSeriesRow with { Parent = new BulkEditionEntityReferenceValue(null, null) };

					timeSeriesMapper.UpdateFromRow(timeSeriesEntity, rowWithoutParent);
				}
			}
			// timeseries to add
			else if (timeSeriesRow.ReferenceMetadata != null)
			{
				var entityReferenceDescriptor = GetEntityReferenceDescriptor(timeSeriesRow.ReferenceMetadata, entityDescriptorsById);
				var entityReferenceId = entityReferenceDescriptor.EntityReference.Id;

				// Creation needs an empty slot.
				if (entityReferenceId != null)
				{
					throw new ArgumentException($"The entity reference is already associated. [{timeSeriesRow.ReferenceMetadata.EntityId}] => [{timeSeriesRow.ReferenceMetadata.PropertyPath}] => [{entityReferenceDescriptor.EntityReference.Id}]");
				}

				// Create timeseries, assign metadata, assign timeseries name and quantity type, upsert it
				var createObjectInfo = new CreateObjectInfo
				{
					DataContractFullName = timeSeriesType.DataContractFullName,
					ParentId = timeSeriesRow.ReferenceMetadata.EntityId,
					MemberName = entityReferenceDescriptor.PropertyMetadata.DataMemberName.ToCamelCase(),
					OwnerDataContractFullName = entityReferenceDescriptor.TypeMetadata.DataContractFullName,
					SaveEntityAfterCreate = false
				};

				// SaveEntityAfterCreate is false, so the new series is persisted by SaveAsync; a
				// created object that is not a double series leaves the row without effect.
				if (entityRepository.CreateObject(createObjectInfo) is TimeSeriesBase<double> timeSeriesEntity)
				{
					// Fills defaults: an empty name takes the property's display name, the parent
					// is null for embedded slots and otherwise the row's parent or the owning
					// entity id, and the quantity falls back to the one set at creation.
					var completedRow = timeSeriesRow with
					{
						Name = string.IsNullOrEmpty(timeSeriesRow.Name) ? entityReferenceDescriptor.PropertyMetadata.DisplayName : timeSeriesRow.Name,
						Parent = new BulkEditionEntityReferenceValue(entityReferenceDescriptor.EntityReference.IsEmbedded ? null : (timeSeriesRow.Parent.Value ?? createObjectInfo.ParentId), null),
						Quantity = new BulkEditionEntityReferenceValue(timeSeriesRow.Quantity.Value ?? timeSeriesEntity.QuantityId, null),
					};

					timeSeriesMapper.UpdateFromRow(timeSeriesEntity, completedRow);

					// if timeseries is in database then save it
					if (!entityReferenceDescriptor.EntityReference.IsEmbedded)
					{
						// Assign newly created TimeSeries entity to its parent
						entityReferenceDescriptor.EntityReference.Id = timeSeriesEntity.Id;

						// Save new (timeseries) entity
						upserted.Add(timeSeriesEntity);
					}
					// if the timeseries is embedded then the attachement is trigerred from the parent entity modification...
					else
					{
						// The new instance lives inside the parent, which is saved from the shared
						// cache.
						entityReferenceDescriptor.EntityReference.Instance = timeSeriesEntity;
					}
				}
			}
		}

		return upserted;
	}

	/// <summary>
	/// Loads each parent once per id, extracts all its references and picks the one whose path
	/// matches; First throws when no slot has that path.
	/// </summary>
	private EntityReferenceDescriptor GetEntityReferenceDescriptor(BulkEditionTimeSeriesReferenceMetadata referenceMetadata, EntityDescriptorsByIdCache entityDescriptorsById)
	{
		if (!entityDescriptorsById.Cache.TryGetValue(referenceMetadata.EntityId, out var entityDescriptor))
		{
			var entity = entityRepository.GetEntitiesFromRepository(new EntityCriteria { EntityId = referenceMetadata.EntityId, IncludeEntityReferencesInformation = true }).First();
			var entityReferenceDescriptors = ExtractEntityReferences(entity).ToList();

			entityDescriptor = new(entity, entityReferenceDescriptors);
			entityDescriptorsById.Cache[referenceMetadata.EntityId] = entityDescriptor;
		}

		return entityDescriptor.References.First(r => r.PropertyPath == referenceMetadata.PropertyPath);
	}

	/// <summary>
	/// The settable properties allow the same descriptor to be reused while the referenced
	/// IEntityReference is edited in place.
	/// </summary>
	private record struct EntityReferenceDescriptor(TypeMetadataBase TypeMetadata, PropertyMetadata PropertyMetadata, IEntityReference EntityReference, string PropertyPath)
	{
		public TypeMetadataBase TypeMetadata { get; set; } = TypeMetadata;

		public PropertyMetadata PropertyMetadata { get; set; } = PropertyMetadata;

		public IEntityReference EntityReference { get; set; } = EntityReference;

		public string PropertyPath { get; set; } = PropertyPath;
	}

	/// <summary>
	/// TimeSeries is null for an empty slot; Metadata and EntityTypeMetadata are null for children
	/// no reference points at.
	/// </summary>
	private record struct ScalarTimeSeriesSearchResult(TimeSeriesBase<double> TimeSeries, BulkEditionTimeSeriesReferenceMetadata Metadata, TypeMetadata EntityTypeMetadata, IReadOnlyCollection<BulkEditionReferenceEntityPropertyValue> BulkEditionEntityPropertyValue)
	{
		public TimeSeriesBase<double> TimeSeries { get; set; } = TimeSeries;

		public BulkEditionTimeSeriesReferenceMetadata Metadata { get; set; } = Metadata;

		public TypeMetadata EntityTypeMetadata { get; set; } = EntityTypeMetadata;

		public IReadOnlyCollection<BulkEditionReferenceEntityPropertyValue> BulkEditionEntityPropertyValue { get; set; } = BulkEditionEntityPropertyValue;
	}

	/// <summary>
	/// Enumerating the cache yields only the stored parent entries, not their ids.
	/// </summary>
	private class EntityDescriptorsByIdCache : IEnumerable<(IEntityBase Entity, IReadOnlyCollection<EntityReferenceDescriptor> References)>
	{
		public Dictionary<Guid, (IEntityBase Entity, IReadOnlyCollection<EntityReferenceDescriptor> References)> Cache { get; } = [];

		public IEnumerator<(IEntityBase Entity, IReadOnlyCollection<EntityReferenceDescriptor> References)> GetEnumerator()
		{
			return Cache.Values.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
