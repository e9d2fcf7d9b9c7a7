// Stand-in for the platform: base of the application modules the runtime initializes.
namespace Lordetro.Em2s.Application.BuildingBlocks.Modularity;

/// <summary>
/// Base of an application module: the runtime calls <see cref="Initialize"/> once, at start.
/// </summary>
public abstract class ModuleBase
{
    /// <summary>
    /// Initializes the module.
    /// </summary>
    public void Initialize(RuntimeInitializationContext context)
    {
        ArgumentNullException.ThrowIfNull(context);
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
