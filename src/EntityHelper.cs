/*
 * Deep-copies an entity by round-tripping it through data-contract serialization, then gives the
 * copy and the embedded entities it reaches new Guids. The walk goes through writable
 * reference-typed properties, collection items and embedded references. It shares one visited set,
 * so each object's properties are walked at most once, and it reports every Id change through an
 * optional callback.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Metadata;

namespace Lordetro.Em2s.Configuration.Services;

public sealed class EntityHelper
{
    /// <summary>
    /// Receives the Id an embedded entity had in the copy, its new Id, and the instance itself.
    /// </summary>
    public delegate void OnEmbeddedEntityCloned(Guid oldId, Guid newId, IEntityBase embeddedEntity);
    
    public static TEntity Clone<TEntity>(TEntity entity, IModelMetadata modelMetadata, OnEmbeddedEntityCloned? embeddedEntityClonedDelegate = null) where TEntity : EntityBase
    {
        ArgumentValidation.IsNotNull(entity);
        ArgumentValidation.IsNotNull(modelMetadata);
        
        // Known types for the serializer are every model type that is not an enum and carries
        // DataContractAttribute declared on the type itself, since inherit is false.
        var entityTypes = modelMetadata.Types.Where(t => !t.ClrType.IsEnum && t.ClrType.GetCustomAttribute<DataContractAttribute>(false) != null).OfType<TypeMetadata>().Select(t => t.ClrType).ToArray();
        var cloned = SerializationHelper.DeserializeWithDataContract<TEntity>(SerializationHelper.SerializeWithDataContract(entity, entityTypes), entityTypes);        
        // The deserialized copy still carries the source Id, so the root gets a new one here;
        // embedded entities are renewed by the walk below.
        cloned.Id = Guid.NewGuid();

        var visited = new HashSet<object>();
        UpdateEmbeddedEntitiesIds(cloned, visited, embeddedEntityClonedDelegate);
        return cloned;
    }

    private static void UpdateEmbeddedEntitiesIds(object source, HashSet<object> visited, OnEmbeddedEntityCloned? embeddedEntityClonedDelegate)
    {
        if (visited.Contains(source))
            return;

        visited.Add(source);

        // récupère toutes les propriétés de deserialisation it toutes ses classes de base :
        var props = new List<PropertyInfo>();
        // Walks from the runtime type up through each base type, since DeclaredOnly returns only
        // the members declared on that level. Read-only, value-typed and string properties are
        // skipped.
        for (var t = source.GetType(); t != null; t = t.BaseType)
        {
            var existingProps = t.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance |
                            BindingFlags.DeclaredOnly)
                    .Where(p => p.CanWrite && !p.PropertyType.IsValueType && p.PropertyType != typeof(string)).ToArray();
            props.AddRange(existingProps);
        }

        foreach (var prop in props)
        {
            var value = prop.GetValue(source);
            if (value == null)
                continue;

            // The reference object's own properties are not walked; only an embedded Instance is.
            if (value is IEntityReference reference)
            {
                UpdateEmbeddedEntityId(reference, visited, embeddedEntityClonedDelegate);
            }
            else if (value is IEnumerable enumerable)
            {
                foreach (var item in enumerable)
                {
                    // References found in collections are handled like single ones. Other items
                    // are walked for nested properties.
                    if (item is IEntityReference itemReference)
                        UpdateEmbeddedEntityId(itemReference, visited, embeddedEntityClonedDelegate);
                    else if (item is not null)
                        UpdateEmbeddedEntitiesIds(item, visited, embeddedEntityClonedDelegate);
                }
            }
            else
            {
                UpdateEmbeddedEntitiesIds(value, visited, embeddedEntityClonedDelegate);
            }
            
        }
            
    }

    /// <summary>
    /// Gives an embedded reference's instance a fresh Guid and walks it; other references are left.
    /// </summary>
    private static void UpdateEmbeddedEntityId(IEntityReference reference, HashSet<object> visited, OnEmbeddedEntityCloned? embeddedEntityClonedDelegate)
    {
        if(reference.IsEmbedded && reference.Instance is not null)
        {
            var oldId = reference.Instance.Id;
            reference.Instance.Id = Guid.NewGuid();
            // The callback runs before the instance is walked, so it sees the new Id while nested
            // embedded entities still have their old ones.
            embeddedEntityClonedDelegate?.Invoke(oldId, reference.Instance.Id, reference.Instance);
            UpdateEmbeddedEntitiesIds(reference.Instance, visited, embeddedEntityClonedDelegate);
        }
    }
}
