// Stand-in for the platform: an entity that other modules extend with attached properties.
namespace FendaVia.Em2s;

/// <summary>
/// An entity that carries attached properties.
/// </summary>
public interface IAttachableEntity
{
    /// <summary>
    /// Gets the attached properties.
    /// </summary>
    List<AttachedProperty> AttachedProperties { get; }
}
