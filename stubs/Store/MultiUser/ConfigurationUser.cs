// Stand-in for the platform: the user a configuration change is recorded under.
namespace Lordetro.Em2s.Configuration.Common;

/// <summary>
/// A configuration user: a name and, when the user works through a named context (e.g. "workspace"), that context.
/// </summary>
/// <param name="Name">The user name.</param>
/// <param name="Context">The identity context, or null.</param>
public sealed record ConfigurationUser(string Name, string? Context = null)
{
    /// <summary>
    /// Gets the name the changes are recorded under: the name, followed by the context when there is one.
    /// </summary>
    public string Identity => string.IsNullOrEmpty(this.Context) ? this.Name : $"{this.Name} ({this.Context})";
}
