// Stand-in for the platform: one property difference between two states of an entity.
namespace FendaVia.Em2s;

/// <summary>
/// A property whose value differs between two states of an entity.
/// </summary>
/// <param name="PropertyPath">The member path (CLR names, e.g. "Location" or "AttachedProperties[0].Code").</param>
/// <param name="OldValue">The value before.</param>
/// <param name="NewValue">The value after.</param>
public sealed record EntityPropertyChange(string PropertyPath, object? OldValue, object? NewValue);
