// Stand-in for the platform: a dotted member path ("Location.Latitude", "Items[2].Name") over an object graph.
using System.Collections;
using System.Reflection;

namespace FendaVia.Em2s;

/// <summary>
/// A path of properties (CLR or data member names), with optional list indexes, checked against a
/// root type; reads and writes the value at its end. A member missing from a type that derived types
/// may extend (e.g. the abstract item type of "AttachedProperties[0].Operator") is looked up on the
/// value met at run time.
/// </summary>
public sealed class MemberPath
{
    private readonly IReadOnlyList<Segment> segments;

    private MemberPath(string path, IReadOnlyList<Segment> segments)
    {
        this.Path = path;
        this.segments = segments;
    }

    /// <summary>Gets the path text.</summary>
    public string Path { get; }

    /// <summary>
    /// Parses a path against a root type; throws <see cref="ArgumentException"/> when a member is missing
    /// from a sealed or value type (no derived type can carry it).
    /// </summary>
    public static MemberPath FromString(string path, Type rootType)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(path);
        ArgumentNullException.ThrowIfNull(rootType);
        var segments = new List<Segment>();
        var currentType = rootType;
        foreach (var part in path.Split('.', StringSplitOptions.RemoveEmptyEntries))
        {
            var name = part;
            int? index = null;
            var bracket = part.IndexOf('[');
            if (bracket >= 0)
            {
                name = part[..bracket];
                index = int.Parse(part[(bracket + 1)..part.IndexOf(']', bracket)], System.Globalization.CultureInfo.InvariantCulture);
            }

            var property = FindProperty(currentType, name);
            if (property is null && (currentType.IsSealed || currentType.IsValueType))
            {
                throw new ArgumentException($"'{name}' is not a member of {currentType.FullName} (path '{path}').", nameof(path));
            }

            // A member only derived types carry is resolved on the value met at run time.
            var valueType = property is null ? typeof(object) : index is null ? property.PropertyType : GetItemType(property.PropertyType);
            segments.Add(new Segment(name, property, index));
            currentType = valueType;
        }

        return new MemberPath(path, segments);
    }

    /// <summary>
    /// Reads the value at the end of the path; null when an intermediate value is null.
    /// </summary>
    public object? GetValue(object root)
    {
        object? current = root;
        foreach (var segment in this.segments)
        {
            if (current is null)
            {
                return null;
            }

            current = segment.Read(current);
        }

        return current;
    }

    /// <summary>
    /// Writes the value at the end of the path; throws when an intermediate value is null.
    /// </summary>
    public void SetValue(object root, object? value)
    {
        ArgumentNullException.ThrowIfNull(root);
        object current = root;
        for (var i = 0; i < this.segments.Count - 1; i++)
        {
            current = this.segments[i].Read(current)
                ?? throw new InvalidOperationException($"'{this.segments[i].Name}' is null on the path '{this.Path}'.");
        }

        this.segments[^1].Write(current, value);
    }

    /// <inheritdoc />
    public override string ToString() => this.Path;

    private static PropertyInfo? FindProperty(Type type, string name)
    {
        var properties = ReflectionHelper.GetProperties(type).ToArray();
        return properties.FirstOrDefault(p => p.Name == name)
            ?? ReflectionHelper.GetPropertyFromDataMemberName(type, name)
            ?? properties.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    private static Type GetItemType(Type collectionType)
    {
        if (collectionType.IsArray)
        {
            return collectionType.GetElementType()!;
        }

        var enumerable = collectionType.IsGenericType && collectionType.GetGenericTypeDefinition() == typeof(IEnumerable<>)
            ? collectionType
            : collectionType.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
        return enumerable?.GetGenericArguments()[0] ?? typeof(object);
    }

    private sealed record Segment(string Name, PropertyInfo? Property, int? Index)
    {
        public object? Read(object owner)
        {
            var value = this.GetProperty(owner).GetValue(owner);
            if (this.Index is null || value is null)
            {
                return value;
            }

            return value is IList list ? list[this.Index.Value] : ((IEnumerable)value).Cast<object?>().ElementAt(this.Index.Value);
        }

        public void Write(object owner, object? value)
        {
            var property = this.GetProperty(owner);
            if (this.Index is null)
            {
                property.SetValue(owner, value);
                return;
            }

            if (property.GetValue(owner) is not IList list)
            {
                throw new InvalidOperationException($"'{this.Name}' is not a list.");
            }

            list[this.Index.Value] = value;
        }

        private PropertyInfo GetProperty(object owner) => this.Property
            ?? FindProperty(owner.GetType(), this.Name)
            ?? throw new InvalidOperationException($"'{this.Name}' is not a member of {owner.GetType().FullName}.");
    }
}
