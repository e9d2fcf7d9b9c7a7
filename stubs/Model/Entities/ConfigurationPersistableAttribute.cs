// Stand-in for the platform: marks members whose value is persisted in the configuration.
namespace FendaVia.Em2s;

/// <summary>
/// Marks a member whose value the configuration persists and copies on updates.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
public sealed class ConfigurationPersistableAttribute : Attribute
{
}
