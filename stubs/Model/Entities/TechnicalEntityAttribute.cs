// Stand-in for the platform: marks entity types that are technical (hidden from users).
namespace FendaVia.Em2s.Entities;

/// <summary>
/// Marks a technical entity type: it is hidden from the configuration tree and forms.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
public sealed class TechnicalEntityAttribute : Attribute
{
}
