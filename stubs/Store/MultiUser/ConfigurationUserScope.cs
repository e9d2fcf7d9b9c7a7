// Stand-in for the platform: keeps the configuration work context of one service scope.
namespace Lordetro.Em2s.Configuration.Common;

/// <summary>
/// Scoped <see cref="IConfigurationUserScope"/>.
/// </summary>
internal sealed class ConfigurationUserScope : IConfigurationUserScope
{
    /// <inheritdoc />
    public ConfigurationUserContext Context { get; private set; }

    /// <inheritdoc />
    public void SetContext(ConfigurationUserContext context)
    {
        this.Context = context;
    }
}
