// Stand-in for the platform: base of the application modules the runtime initializes.
using System.Reflection;

namespace Lordetro.Em2s.Application.BuildingBlocks.Modularity;

/// <summary>
/// Base of an application module: the runtime calls <see cref="Initialize"/> once, at start.
/// </summary>
public abstract class ModuleBase
{
    private bool initialized;

    /// <summary>
    /// The module name, from <see cref="ApplicationModuleAttribute"/> or else the class name.
    /// </summary>
    public string Name => this.GetType().GetCustomAttribute<ApplicationModuleAttribute>()?.Name ?? this.GetType().Name;

    /// <summary>
    /// Initializes the module once; a second call is refused.
    /// </summary>
    public void Initialize(RuntimeInitializationContext context)
    {
        ArgumentNullException.ThrowIfNull(context);

        if (this.initialized)
        {
            throw new InvalidOperationException($"The module '{this.Name}' is already initialized.");
        }

        this.initialized = true;
        this.OnInitialize(context);
    }

    /// <summary>
    /// Registers the module's services and features. The platform services themselves are
    /// registered by the host (AddEm2sPlatform), so the base has nothing to add.
    /// </summary>
    protected virtual void OnInitialize(RuntimeInitializationContext context)
    {
    }
}
