// Stand-in for the platform: gives new objects their declared default values.
namespace FendaVia.Em2s.Configuration;

/// <summary>
/// Applies the default values declared on an object's members.
/// </summary>
public interface IDefaultValueProcessor
{
    /// <summary>
    /// Sets every writable member carrying [DefaultValue] to that value, in nested data objects too.
    /// </summary>
    void ApplyDefaultValues(object instance);
}
