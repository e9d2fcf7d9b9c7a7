// Stand-in for the platform: one entity reference found while walking an object.
using System.Reflection;

namespace FendaVia.Em2s;

/// <summary>
/// An entity reference found in an object graph: the object holding it, the property (null for
/// a collection item), the path and the reference itself.
/// </summary>
/// <param name="Owner">The object holding the reference.</param>
/// <param name="Property">The property holding the reference or its collection.</param>
/// <param name="Path">The member path from the walked root, e.g. "Parent" or "Items[2].Source".</param>
/// <param name="Reference">The reference.</param>
public sealed record EntityReferenceProperty(object Owner, PropertyInfo? Property, string Path, IEntityReference Reference);
