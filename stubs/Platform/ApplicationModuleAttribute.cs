// Stand-in for the platform: marks a class as an application module and names it.
namespace Lordetro.Em2s.Application.BuildingBlocks.Modularity;

/// <summary>
/// Marks a <see cref="ModuleBase"/> as an application module of the platform.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public sealed class ApplicationModuleAttribute : Attribute
{
    /// <summary>
    /// Creates the attribute with the module name.
    /// </summary>
    public ApplicationModuleAttribute(string name)
    {
        this.Name = name;
    }

    /// <summary>
    /// The module name.
    /// </summary>
    public string Name { get; }
}
