/*
 * Converts double-valued time series entities into flat bulk-edition rows and writes edited rows
 * back onto them. ConvertToRow reads the scalar fields, the parent and quantity references, the
 * per-column property values, and the properties of whichever of Source or ComputeMethod is set.
 * Property values are read through column getters from BulkEditionEntityMetadataService and keyed
 * by member name. UpdateFromRow works in reverse: it copies the scalars and reference ids and
 * applies the property values through column setters. It then keeps or replaces the source or
 * compute object according to the row's SourceType before writing the row's Source values onto it.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Metadata;
using FendaVia.Em2s.Runtime;
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Application.BuildingBlocks;
using Lordetro.Em2s.Configuration.Common;
using Lordetro.Em2s.Configuration.Services.BulkEdition.Models;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Text.Json;

namespace Lordetro.Em2s.Configuration.Services.BulkEdition;

public class BulkEditionTimeSeriesMapper
{
    private readonly IModelMetadata _modelMetadata;
    private readonly IEntityRepository _entityRepository;
    private readonly BulkEditionEntityMetadataService _bulkEditionEntityMetadataService;

    public BulkEditionTimeSeriesMapper(IModelMetadata modelMetadata, IEntityRepository entityRepository, BulkEditionEntityMetadataService bulkEditionEntityMetadataService)
    {
        _modelMetadata = modelMetadata;
        _entityRepository = entityRepository;
        _bulkEditionEntityMetadataService = bulkEditionEntityMetadataService;
    }

    public BulkEditionTimeSeriesRow ConvertToRow(TimeSeriesBase<double> timeSeries,
        BulkEditionTimeSeriesReferenceMetadata referenceMetadata,
        TypeMetadata entityTypeMetadata,
        IReadOnlyCollection<BulkEditionReferenceEntityPropertyValue> entityProperties)
    {
        // A null time series still produces a row, so the reference metadata and the referencing
        // entity's additional properties stay available. Every time series field is empty, and
        // both references hold a null id and a null name.
        if (timeSeries == null)
        {
            return new BulkEditionTimeSeriesRow
            {
                Id = null,
                Name = null,
                Description = null,
                Mnemonic = null,
                ReferenceMetadata = ExtractTimeSeriesReferenceMetadata(referenceMetadata, entityTypeMetadata),
                Parent = new BulkEditionEntityReferenceValue(null, null),
                Quantity = new BulkEditionEntityReferenceValue(null, null),
                SourceType = null,
                Properties = ImmutableDictionary<string, JsonElement>.Empty,
                Source = ImmutableDictionary<string, JsonElement>.Empty,
                ReferenceEntityAdditionalProperties = entityProperties
            };
        }

        return new BulkEditionTimeSeriesRow
        {
            Id = timeSeries.Id,
            Name = timeSeries.Name,
            Description = timeSeries.Description,
            Mnemonic = timeSeries.Mnemonic,
            ReferenceMetadata = ExtractTimeSeriesReferenceMetadata(referenceMetadata, entityTypeMetadata),
            Parent = GetEntityReferenceValue(timeSeries, nameof(TimeSeriesBase<double>.Parent)),
            Quantity = GetEntityReferenceValue(timeSeries, nameof(TimeSeriesBase<double>.Quantity)),
            SourceType = GetTimeSeriesSourceType(timeSeries),
            Properties = ExtractTimeSeriesProperties(timeSeries),
            Source = ExtractTimeSeriesSourceProperties(timeSeries),
            ReferenceEntityAdditionalProperties = entityProperties
        };
    }

    public void UpdateFromRow(TimeSeriesBase<double> timeSeries, BulkEditionTimeSeriesRow timeSeriesRow)
    {
        // Row values overwrite the current ones unconditionally, so a null in the row clears the
        // field.
        timeSeries.Name = timeSeriesRow.Name;
        timeSeries.Description = timeSeriesRow.Description;
        timeSeries.Mnemonic = timeSeriesRow.Mnemonic;
        UpdateEntityReferenceValue(timeSeries, nameof(TimeSeriesBase<double>.Parent), timeSeriesRow.Parent.Value);
        UpdateEntityReferenceValue(timeSeries, nameof(TimeSeriesBase<double>.Quantity), timeSeriesRow.Quantity.Value);
        UpdateTimeSeriesProperties(timeSeries, timeSeriesRow.Properties);
        // The source type is resolved before the Source values are applied because a changed type
        // replaces the object with a fresh repository instance, and the row's values must land on
        // that new instance. An empty type clears both objects, and the Source values are then
        // ignored.
        object sourceOrComputeMethod = UpdateTimeSeriesSourceType(timeSeries, timeSeriesRow.SourceType);
        if (sourceOrComputeMethod != null)
        {
            UpdateTimeSeriesProperties(sourceOrComputeMethod, timeSeriesRow.Source);
        }
     }

    public IReadOnlyCollection<BulkEditionReferenceEntityPropertyValue> GetEntitiesAdditionalProperties(EntityBase entity)
    {
        // A null entity yields an empty collection rather than null.
        if (entity == null)
        {
            return Array.Empty<BulkEditionReferenceEntityPropertyValue>();
        }

        var entityTypeMetadata = _modelMetadata.GetTypeMetadata(entity.GetType()) as TypeMetadata;
        var additionalProperties = _bulkEditionEntityMetadataService.GetEntityAdditionalProperties(entityTypeMetadata);

        var result = new List<BulkEditionReferenceEntityPropertyValue>();
        foreach (var property in additionalProperties)
        {
            // Each value is reduced to its ToString text, and a null value stays null.
            var value = property.GetValue(entity);
            result.Add(new BulkEditionReferenceEntityPropertyValue
            {
                PropertyPath = property.Name,
                PropertyDisplayName = property.DisplayName, 
                PropertyValue = value?.ToString()
            });
        }
        return result;
    }

    private string GetTimeSeriesSourceType(TimeSeriesBase<double> timeSeries)
    {
        // Source takes precedence when both Source and ComputeMethod are set.
        var sourceOrComputeMethod = timeSeries.Source ?? (object)timeSeries.ComputeMethod;
        if (sourceOrComputeMethod == null)
            return null;

        // The result is the data contract full name, the same string that
        // UpdateTimeSeriesSourceType compares against and resolves by. The null-forgiving operator
        // assumes that metadata exists for the runtime type.
        return ((_modelMetadata.GetTypeMetadata(sourceOrComputeMethod.GetType()) as TypeMetadata)!).DataContractFullName;
    }

    /// <summary>
    /// Update the time series Source or ComputeMethod depending on sourceType name.
    /// </summary>
    /// <param name="timeSeries">The updated time series.</param>
    /// <param name="sourceType">The type name of the target source or compute method.</param>
    /// <returns>The updated source type or null if <paramref name="sourceType"/> is null.</returns>
    private object UpdateTimeSeriesSourceType(TimeSeriesBase<double> timeSeries, string sourceType)
    {
        if (string.IsNullOrEmpty(sourceType))
        {
            timeSeries.Source = null;
            timeSeries.ComputeMethod = null;
            return null;
        }

        // When the type is unchanged, the existing object is kept, so its current values survive
        // and only the columns present in the row overwrite them.
        if (GetTimeSeriesSourceType(timeSeries) == sourceType)
        {
            return timeSeries.Source ?? (object)timeSeries.ComputeMethod;
        }

        // The name is resolved through model metadata, and an unknown name throws.
        var typeMetadata = _modelMetadata.GetTypeMetadata(sourceType) as TypeMetadata;
        if (typeMetadata == null)
            throw new ArgumentException("Unsupported source type: " + sourceType);

        // The source check runs before the compute method check. Creating either object clears the
        // other, so at most one of them is set afterwards.
        if (typeof(TimeSeriesSource<double>).IsAssignableFrom(typeMetadata.ClrType))
        {
            var source = _entityRepository.CreateObject(new CreateObjectInfo { DataContractFullName = typeMetadata.DataContractFullName }) as TimeSeriesSource<double>;
            timeSeries.Source = source;
            timeSeries.ComputeMethod = null;
            return source;
        }

        if (typeof(ComputeMethodBase<double>).IsAssignableFrom(typeMetadata.ClrType))
        {
            var computeMethod = _entityRepository.CreateObject(new CreateObjectInfo { DataContractFullName = typeMetadata.DataContractFullName }) as ComputeMethodBase<double>;
            timeSeries.Source = null;
            timeSeries.ComputeMethod = computeMethod;
            return computeMethod;
        }
        // A known type that is neither a source nor a compute method is rejected.
        throw new ArgumentException("Unsupported source type: " + sourceType);
    }

    /// <summary>
    /// Only columns whose member name appears as a key are written. Extra keys are ignored and
    /// missing keys leave current values in place. For example, with columns A and B and a
    /// dictionary holding only B, only B's setter runs. A null dictionary leaves the instance
    /// untouched.
    /// </summary>
    private void UpdateTimeSeriesProperties(object instance, IReadOnlyDictionary<string, JsonElement> properties)
    {
        if (properties == null)
            return;

        var instanceTypeMetadata = _modelMetadata.GetTypeMetadata(instance.GetType()) as TypeMetadata;
        var columns = _bulkEditionEntityMetadataService.GetColumnsMetadata(instanceTypeMetadata);

        foreach (var column in columns)
        {
            if (properties.TryGetValue(column.Metadata.MemberName, out var propertyJson))
            {
                column.ValueSetter(instance, propertyJson);
            }
        }
    }

    /// <summary>
    /// Produces one entry per column of the runtime type. Dictionary.Add throws if two columns
    /// share a member name.
    /// </summary>
    private IReadOnlyDictionary<string, JsonElement> ExtractTimeSeriesProperties(TimeSeriesBase<double> timeSeries)
    {
        var instanceType = timeSeries.GetType();
        var typeMetadata = _modelMetadata.GetTypeMetadata(instanceType) as TypeMetadata;
        var columns = _bulkEditionEntityMetadataService.GetColumnsMetadata(typeMetadata);

        var result = new Dictionary<string, JsonElement>();
        foreach (var column in columns)
        {
            var propertyValue = column.ValueGetter(timeSeries);
            result.Add(column.Metadata.MemberName, propertyValue);
        }
        return result;
    }

    private IReadOnlyDictionary<string, JsonElement> ExtractTimeSeriesSourceProperties(TimeSeriesBase<double> timeSeries)
    {
        // Uses the same precedence as GetTimeSeriesSourceType, so these values describe the object
        // named by the row's SourceType.
        var sourceOrComputeMethod = timeSeries.Source ?? (object)timeSeries.ComputeMethod;
        if (sourceOrComputeMethod == null)
            return ImmutableDictionary<string, JsonElement>.Empty;

        var instanceType = sourceOrComputeMethod.GetType();
        var typeMetadata = _modelMetadata.GetTypeMetadata(instanceType) as TypeMetadata;
        var columns = _bulkEditionEntityMetadataService.GetColumnsMetadata(typeMetadata);

        var result = new Dictionary<string, JsonElement>();
        foreach (var column in columns)
        {
            var propertyValue = column.ValueGetter(sourceOrComputeMethod);
            result.Add(column.Metadata.MemberName, propertyValue);
        }
        return result;
    }

    private BulkEditionTimeSeriesReferenceMetadata ExtractTimeSeriesReferenceMetadata(
        BulkEditionTimeSeriesReferenceMetadata referenceMetadata, TypeMetadata entityTypeMetadata)
    {
        // A non-null custom display name replaces PropertyName on a copy made by the with
        // expression, so the caller's record is not modified.
        var displayName = _bulkEditionEntityMetadataService.GetDataMemberCustomDisplayName(referenceMetadata,
            entityTypeMetadata);
        if (displayName is not null)
        {
            referenceMetadata = (referenceMetadata with { PropertyName = displayName });
        }

        return referenceMetadata;
    }

    /// <summary>
    /// Only the Id of the existing EntityReference changes, and its Name is left as it was. If the
    /// property is missing or its value is not an EntityReference, nothing changes.
    /// </summary>
    private void UpdateEntityReferenceValue(object @object, string propertyName, Guid? id)
    {
        var prop = ReflectionHelper.GetPropertyFromDataMemberName(@object.GetType(), propertyName);
        if (prop == null)
            return;

        if (prop.GetValue(@object) is EntityReference refValue)
            refValue.Id = id;
    }

    private BulkEditionEntityReferenceValue? GetEntityReferenceValue(object @object, string propertyName)
    {
        // A missing property gives null, while a present but null reference gives a value with a
        // null id and a null name.
        var prop = ReflectionHelper.GetPropertyFromDataMemberName(@object.GetType(), propertyName);
        if (prop == null)
            return null;

        var refValue = prop.GetValue(@object) as EntityReference;
        return new BulkEditionEntityReferenceValue(refValue?.Id, refValue?.Name);
    }
}
