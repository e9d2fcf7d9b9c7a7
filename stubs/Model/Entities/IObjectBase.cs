// Stand-in for the platform: an identified object of the configuration.
namespace FendaVia.Em2s;

/// <summary>
/// An object of the configuration identified by a Guid.
/// </summary>
public interface IObjectBase
{
    /// <summary>
    /// Gets or sets the identifier.
    /// </summary>
    Guid Id { get; set; }
}
