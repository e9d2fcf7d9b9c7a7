// Stand-in for the platform: lists the persisted property differences between two entity states.
using System.Collections;
using System.Reflection;

namespace FendaVia.Em2s.Extensions;

/// <summary>
/// Compares entities member by member.
/// </summary>
public static class EntityComparisonExtensions
{
    /// <summary>
    /// Gets the differences of the persisted members ([DataMember] or [ConfigurationPersistable],
    /// the identifier excepted) between an entity (before) and another state of it (after).
    /// Nested objects, embedded entities and attached properties are compared member by member;
    /// other collections as a whole.
    /// </summary>
    public static IEnumerable<EntityPropertyChange> GetEntityPropertiesChanges(this IEntityBase original, IEntityBase updated)
    {
        ArgumentNullException.ThrowIfNull(original);
        ArgumentNullException.ThrowIfNull(updated);
        var changes = new List<EntityPropertyChange>();
        Compare(original, updated, string.Empty, changes, new HashSet<object>(ReferenceEqualityComparer.Instance));
        return changes;
    }

    private static void Compare(object before, object after, string path, List<EntityPropertyChange> changes, HashSet<object> visited)
    {
        if (!visited.Add(before))
        {
            return;
        }

        var afterType = after.GetType();
        foreach (var property in ReflectionHelper.GetProperties(before.GetType()).Where(ConfigurationPersistableObjectVisitorContext.Instance.ShouldVisit))
        {
            if (path.Length == 0 && property.Name == nameof(IObjectBase.Id))
            {
                continue;
            }

            if (property.DeclaringType is null || !property.DeclaringType.IsAssignableFrom(afterType))
            {
                continue;
            }

            CompareValues(property.GetValue(before), property.GetValue(after), path + property.Name, changes, visited);
        }
    }

    private static void CompareValues(object? before, object? after, string path, List<EntityPropertyChange> changes, HashSet<object> visited)
    {
        if (before is null || after is null)
        {
            if (!(before is null && after is null))
            {
                changes.Add(new EntityPropertyChange(path, before, after));
            }

            return;
        }

        if (IsSimple(before.GetType()) || IsSimple(after.GetType()))
        {
            if (!Equals(before, after))
            {
                changes.Add(new EntityPropertyChange(path, before, after));
            }

            return;
        }

        if (before is IEntityReference beforeReference && after is IEntityReference afterReference)
        {
            if (beforeReference.Id != afterReference.Id || beforeReference.IsEmbedded != afterReference.IsEmbedded)
            {
                changes.Add(new EntityPropertyChange(path, before, after));
            }
            else if (beforeReference.IsEmbedded && beforeReference.Instance is not null && afterReference.Instance is not null)
            {
                Compare(beforeReference.Instance, afterReference.Instance, path + ".Instance.", changes, visited);
            }

            return;
        }

        if (before is IList<AttachedProperty> beforeAttached && after is IList<AttachedProperty> afterAttached)
        {
            for (var i = 0; i < Math.Max(beforeAttached.Count, afterAttached.Count); i++)
            {
                var itemPath = $"{path}[{i}]";
                var beforeItem = i < beforeAttached.Count ? beforeAttached[i] : null;
                var afterItem = i < afterAttached.Count ? afterAttached[i] : null;
                if (beforeItem is not null && afterItem is not null && beforeItem.GetType() == afterItem.GetType())
                {
                    Compare(beforeItem, afterItem, itemPath + ".", changes, visited);
                }
                else if (beforeItem is not null || afterItem is not null)
                {
                    changes.Add(new EntityPropertyChange(itemPath, beforeItem, afterItem));
                }
            }

            return;
        }

        if (before is IEnumerable || after is IEnumerable)
        {
            if (!SameJson(before, after))
            {
                changes.Add(new EntityPropertyChange(path, before, after));
            }

            return;
        }

        if (before.GetType() != after.GetType())
        {
            changes.Add(new EntityPropertyChange(path, before, after));
            return;
        }

        Compare(before, after, path + ".", changes, visited);
    }

    private static bool IsSimple(Type type)
        => type.IsPrimitive || type.IsEnum || type.IsValueType || type == typeof(string) || type == typeof(Type);

    private static bool SameJson(object before, object after)
    {
        var settings = new Newtonsoft.Json.JsonSerializerSettings
        {
            ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore,
            TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Auto,
        };
        return Newtonsoft.Json.JsonConvert.SerializeObject(before, settings) == Newtonsoft.Json.JsonConvert.SerializeObject(after, settings);
    }
}
