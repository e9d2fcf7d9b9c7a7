/*
 * Reflection helpers for entity objects. FillEmbeddedEntities walks an object graph through its
 * data member properties and names embedded referenced instances from their DisplayName
 * attributes. GetRequiredObjectCreationMetadata lazily yields creation requests for required,
 * non-embedded ScalarTimeSeries references. Private extension predicates sort property types into
 * references, plain objects and collections for these walks.
 */
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.DataAnnotations;
using FendaVia.Em2s.Metadata;
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Configuration.Common;

namespace Lordetro.Em2s.Configuration.Services;

internal static class EntityExtensions
{
    private const string ScalarTimeSeriesDataContractFullName = "http://schemas.fendavia.com/em2s/1.0.0/ScalarTimeSeries";

    public static void FillEmbeddedEntities(this object instance, bool replaceExistingName)
    {
        // Only reference-typed data members other than string are kept. Primitive and value-typed
        // members cannot hold nested entities.
        var dataMemberPropertyInfos = ReflectionHelper.GetProperties(instance.GetType())
            .Where(p => p.IsDataMember() && !p.PropertyType.IsPrimitive && !p.PropertyType.IsValueType &&
                        p.PropertyType != typeof(string) && p.PropertyType != typeof(Guid) && p.PropertyType != typeof(TimeSpan))
            .ToList();

        // Handle References
        foreach (var pi in dataMemberPropertyInfos.Where(p => p.PropertyType.IsReference()))
        {
            var entityReference = (IEntityReference)pi.GetValue(instance, null);

            if (entityReference != null && entityReference.IsEmbedded && entityReference.Instance != null)
            {
                // An existing name is overwritten only when replaceExistingName is set. An empty
                // display name never replaces a name.
                if (string.IsNullOrWhiteSpace(entityReference.Instance.Name) || replaceExistingName)
                {
                    var displayNameAttribute = pi.GetCustomAttribute<DisplayNameAttribute>(true);
                    if (displayNameAttribute != null)
                    {
                        var displayName = displayNameAttribute.DisplayName;
                        if (!string.IsNullOrEmpty(displayName) && entityReference.Instance.Name != displayName)
                        {
                            entityReference.Instance.Name = displayName;
                        }
                    }
                }

                // Recursion into the embedded instance happens whether or not it was renamed.
                entityReference.Instance.FillEmbeddedEntities(replaceExistingName);
            }
        }

        // Handle plain objects (but not entity and not collection/arrays)
        foreach (var pi in dataMemberPropertyInfos.Where(p =>
                     !p.PropertyType.IsEntity() && !p.PropertyType.IsCollectionOrArray() &&
                     !p.PropertyType.IsEntityCollection() && !p.PropertyType.IsReference()))
        {
            var objectValue = pi.GetValue(instance, null);

            if (objectValue != null)
            {
                objectValue.FillEmbeddedEntities(replaceExistingName);
            }
        }

        // Handle Collection and Array 
        foreach (var pi in dataMemberPropertyInfos.Where(p => p.PropertyType.IsCollectionOrArray()))
        {
            var collectionValue = (IEnumerable)pi.GetValue(instance, null);

            if (collectionValue != null)
            {
                foreach (var item in collectionValue)
                {
                    // Null and primitive items are skipped. Every other element is walked with the
                    // same rules as its parent.
                    if (item != null && !item.GetType().IsPrimitive)
                    {
                        item.FillEmbeddedEntities(replaceExistingName);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs as an iterator, so nothing is read from the entity until the caller enumerates.
    /// </summary>
    public static IEnumerable<RequiredObjectCreationMetadata> GetRequiredObjectCreationMetadata(this IEntityBase entity, TypeMetadata typeMetadata)
    {
        var properties = entity.GetType().GetDataMemberProperties();
        // ToDictionary throws if two ScalarTimeSeries properties share a name.
        var scalarTimeSeriesProperties = EntityReflectionHelpers.GetProperties<ScalarTimeSeries>(entity)
            .ToDictionary(k => k.Name, v => v);

        foreach (var property in properties)
        {
            if (EntityReflectionHelpers.IsReference(property.PropertyType) &&
                typeof(IEntityReference).IsAssignableFrom(property.PropertyType)
                && property.GetCustomAttribute<EntityReferenceRequiredAttribute>(true) != null)
            {
                var value = (IEntityReference)property.GetValue(entity);
                if (value != null)
                {
                    // The data member name, or the property name if none is set, is both the
                    // lookup key for the series property and the MemberName of the created object.
                    var memberName = property.GetCustomAttribute<DataMemberAttribute>()?.Name ?? property.Name;
                    // Only references that are not embedded, point to ScalarTimeSeries or a
                    // derived type, and have a matching series property produce a request. A null
                    // reference yields nothing.
                    if (!value.IsEmbedded && typeof(ScalarTimeSeries).IsAssignableFrom(value.Type) &&
                        scalarTimeSeriesProperties.TryGetValue(memberName, out var seriesProperty))
                    {
                        // The new series is parented to this entity and saved right after
                        // creation. The owner type comes from the passed metadata.
                        var createObjectInfo = new CreateObjectInfo
                        {
                            EntityName = property.GetDisplayName(),
                            MemberName = memberName,
                            DataContractFullName = ScalarTimeSeriesDataContractFullName,
                            ParentId = entity.Id,
                            SaveEntityAfterCreate = true,
                            OwnerDataContractFullName = typeMetadata.DataContractFullName
                        };
                        yield return new RequiredObjectCreationMetadata(createObjectInfo, seriesProperty);
                    }
                }
            }
        }
    }

    private static bool IsEntity(this Type type)
    {
        return typeof(IEntityBase).IsAssignableFrom(type);
    }

    private static bool IsReference(this Type type)
    {
        return typeof(IEntityReference).IsAssignableFrom(type);
    }

    /// <summary>
    /// Matches arrays and the non-generic ICollection. A type that implements only
    /// ICollection&lt;T&gt; returns false.
    /// </summary>
    private static bool IsCollectionOrArray(this Type type)
    {
        if (type.IsArray)
            return true;

        if (typeof(ICollection).IsAssignableFrom(type))
            return true;

        return false;
    }

    private static bool IsEntityCollection(this Type type)
    {
        // Matches only constructed EntityCollection<T> itself, not types derived from it.
        return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(EntityCollection<>);
    }

    /// <summary>
    /// Falls back from the localizable name, to DisplayName, to the property name. A
    /// LocalizableDisplayNameAttribute never falls back to its DisplayName.
    /// </summary>
    private static string GetDisplayName(this PropertyInfo property)
    {
        var displayNameAttribute = property.GetCustomAttribute<DisplayNameAttribute>(true);
        if (displayNameAttribute == null)
        {
            return property.Name;
        }

        if (displayNameAttribute is LocalizableDisplayNameAttribute attribute)
        {
            if (!string.IsNullOrWhiteSpace(attribute.LocalizableDisplayName))
            {
                return attribute.LocalizableDisplayName;
            }
            return property.Name;
        }

        if (!string.IsNullOrWhiteSpace(displayNameAttribute.DisplayName))
        {
            return displayNameAttribute.DisplayName;
        }

        return property.Name;
    }
}
