// Stand-in for the platform: deep copy of an object graph keeping shared references shared.
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace FendaVia.Em2s;

/// <summary>
/// Deep copies object graphs field by field. An object reached twice is copied once, so shared
/// references (and cycles) stay shared in the copy. Types, delegates, reflection objects and
/// services are not copied.
/// </summary>
public static class EntityCloner
{
    /// <summary>
    /// Returns a deep copy of the value.
    /// </summary>
    public static T DeepCloneByPreservingReferences<T>(T value)
    {
        if (value is null)
        {
            return value;
        }

        return (T)Clone(value, new Dictionary<object, object>(ReferenceEqualityComparer.Instance))!;
    }

    private static object? Clone(object? source, Dictionary<object, object> copies)
    {
        if (source is null)
        {
            return null;
        }

        var type = source.GetType();
        if (IsImmutableOrShared(source, type))
        {
            return source;
        }

        if (copies.TryGetValue(source, out var existing))
        {
            return existing;
        }

        if (source is Array array)
        {
            var arrayCopy = (Array)array.Clone();
            copies[source] = arrayCopy;
            if (!type.GetElementType()!.IsPrimitive)
            {
                for (var i = 0; i < array.Length; i++)
                {
                    arrayCopy.SetValue(Clone(array.GetValue(i), copies), i);
                }
            }

            return arrayCopy;
        }

        var copy = RuntimeHelpers.GetUninitializedObject(type);
        copies[source] = copy;
        for (var current = type; current is not null; current = current.BaseType)
        {
            foreach (var field in current.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                var value = field.GetValue(source);
                field.SetValue(copy, field.FieldType.IsPrimitive ? value : Clone(value, copies));
            }
        }

        return copy;
    }

    private static bool IsImmutableOrShared(object value, Type type)
    {
        return type.IsPrimitive
            || type.IsEnum
            || value is string or decimal or DateTime or DateTimeOffset or TimeSpan or Guid
            || value is Type or MemberInfo or Delegate or IServiceProvider or Runtime.IRootServiceProvider
            || value is Pointer
            || type.IsPointer
            || type == typeof(object) // a bare lock object
            || value is System.Threading.Tasks.Task
            || (type.IsValueType && type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).All(f => f.FieldType.IsPrimitive || f.FieldType.IsEnum));
    }
}
