// Stand-in for the platform: a display name read from a resource class (static string property).
using System.ComponentModel;

namespace FendaVia.Em2s.Metadata;

/// <summary>
/// Display name read from a static string property of a resource class, in the current UI culture.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Enum | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
public sealed class LocalizableDisplayNameAttribute : DisplayNameAttribute
{
    /// <summary>
    /// Initializes a new instance of the <see cref="LocalizableDisplayNameAttribute"/> class.
    /// </summary>
    /// <param name="resourceType">The resource class holding the text.</param>
    /// <param name="resourceKey">The name of its static string property.</param>
    public LocalizableDisplayNameAttribute(Type resourceType, string resourceKey)
    {
        this.LocalizableDisplayName = LocalizableString.FromResource(resourceType, resourceKey);
    }

    /// <summary>
    /// Gets the display name as a localizable string, read each time it is shown.
    /// </summary>
    public LocalizableString LocalizableDisplayName { get; }

    /// <inheritdoc />
    public override string DisplayName => this.LocalizableDisplayName.Value;
}
