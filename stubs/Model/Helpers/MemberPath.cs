// Stand-in for the platform: a dotted member path ("Location.Latitude", "Items[2].Name") over an object graph.
using System.Collections;
using System.Reflection;

namespace FendaVia.Em2s;

/// <summary>
/// A path of properties (CLR or data member names), with optional list indexes, checked against a
/// root type; reads and writes the value at its end.
/// </summary>
public sealed class MemberPath
{
    private readonly IReadOnlyList<Segment> segments;

    private MemberPath(string path, Type rootType, IReadOnlyList<Segment> segments)
    {
        this.Path = path;
        this.RootType = rootType;
        this.segments = segments;
    }

    /// <summary>Gets the path text.</summary>
    public string Path { get; }

    /// <summary>Gets the type the path starts from.</summary>
    public Type RootType { get; }

    /// <summary>Gets the type of the value at the end of the path.</summary>
    public Type MemberType => this.segments[^1].ValueType;

    /// <summary>
    /// Parses a path against a root type; throws <see cref="ArgumentException"/> when a member is missing.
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

            var property = FindProperty(currentType, name)
                ?? throw new ArgumentException($"'{name}' is not a member of {currentType.FullName} (path '{path}').", nameof(path));
            var valueType = index is null ? property.PropertyType : GetItemType(property.PropertyType);
            segments.Add(new Segment(property, index, valueType));
            currentType = valueType;
        }

        return new MemberPath(path, rootType, segments);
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
                ?? throw new InvalidOperationException($"'{this.segments[i].Property.Name}' is null on the path '{this.Path}'.");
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

    private sealed record Segment(PropertyInfo Property, int? Index, Type ValueType)
    {
        public object? Read(object owner)
        {
            var value = this.Property.GetValue(owner);
            if (this.Index is null || value is null)
            {
                return value;
            }

            return value is IList list ? list[this.Index.Value] : ((IEnumerable)value).Cast<object?>().ElementAt(this.Index.Value);
        }

        public void Write(object owner, object? value)
        {
            if (this.Index is null)
            {
                this.Property.SetValue(owner, value);
                return;
            }

            if (this.Property.GetValue(owner) is not IList list)
            {
                throw new InvalidOperationException($"'{this.Property.Name}' is not a list.");
            }

            list[this.Index.Value] = value;
        }
    }
}
