// Stand-in for the platform: marks a controller as part of the platform's public API.
namespace Lordetro.Em2s.Application.Modularity;

/// <summary>
/// Marks a controller as part of the public API (stable routes for external callers).
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
public sealed class PublicApiControllerAttribute : Attribute
{
}
