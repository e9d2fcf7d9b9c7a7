// Stand-in for the platform: comparison operators of property search criteria.
namespace FendaVia.Em2s;

/// <summary>
/// How a property value is compared in a search.
/// </summary>
public enum EntityPropertyOperatorCriteria
{
    /// <summary>The value must be equal.</summary>
    Equal,

    /// <summary>The text must contain the value (strings only).</summary>
    Contains,
}
