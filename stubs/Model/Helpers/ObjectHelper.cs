// Stand-in for the platform: walks an object graph for its entity references.
using System.Collections;

namespace FendaVia.Em2s;

/// <summary>
/// Object graph helpers.
/// </summary>
public static class ObjectHelper
{
    /// <summary>
    /// Gets every entity reference held by the object's visited members, in nested objects,
    /// collections, attached properties and (by default) embedded entities.
    /// </summary>
    public static IEnumerable<EntityReferenceProperty> GetEntityReferences(object instance, ConfigurationPersistableObjectVisitorContext context, bool visitEmbedded = true)
    {
        ArgumentNullException.ThrowIfNull(instance);
        ArgumentNullException.ThrowIfNull(context);
        var result = new List<EntityReferenceProperty>();
        Walk(instance, string.Empty, context, visitEmbedded, result, new HashSet<object>(ReferenceEqualityComparer.Instance));
        return result;
    }

    private static void Walk(object instance, string path, ConfigurationPersistableObjectVisitorContext context, bool visitEmbedded, List<EntityReferenceProperty> result, HashSet<object> visited)
    {
        if (!visited.Add(instance))
        {
            return;
        }

        foreach (var property in ReflectionHelper.GetProperties(instance.GetType()).Where(context.ShouldVisit))
        {
            if (property.PropertyType.IsValueType || property.PropertyType == typeof(string) || property.PropertyType == typeof(Type))
            {
                continue;
            }

            var value = property.GetValue(instance);
            var propertyPath = path + property.Name;
            switch (value)
            {
                case null:
                    break;
                case IEntityReference reference:
                    result.Add(new EntityReferenceProperty(instance, property, propertyPath, reference));
                    if (visitEmbedded && reference.IsEmbedded && reference.Instance is not null)
                    {
                        Walk(reference.Instance, propertyPath + ".", context, visitEmbedded, result, visited);
                    }

                    break;
                case IEntityBase:
                    break;
                case IDictionary:
                    break;
                case IEnumerable items:
                    var index = 0;
                    foreach (var item in items)
                    {
                        var itemPath = $"{propertyPath}[{index}]";
                        if (item is IEntityReference itemReference)
                        {
                            result.Add(new EntityReferenceProperty(instance, property, itemPath, itemReference));
                            if (visitEmbedded && itemReference.IsEmbedded && itemReference.Instance is not null)
                            {
                                Walk(itemReference.Instance, itemPath + ".", context, visitEmbedded, result, visited);
                            }
                        }
                        else if (item is not null && item is not IEntityBase && !item.GetType().IsValueType && item is not string)
                        {
                            Walk(item, itemPath + ".", context, visitEmbedded, result, visited);
                        }

                        index++;
                    }

                    break;
                default:
                    Walk(value, propertyPath + ".", context, visitEmbedded, result, visited);
                    break;
            }
        }
    }
}
