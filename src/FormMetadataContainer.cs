using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// A form item that holds other items (tab, section, group).
/// </summary>
public abstract class FormMetadataContainer : FormMetadataItem
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FormMetadataContainer" /> class.
    /// </summary>
    /// <param name="name">The container name.</param>
    /// <param name="displayName">The displayed name.</param>
    protected FormMetadataContainer(string name, LocalizableString? displayName)
        : base(name, displayName)
    {
        this.Items = new List<FormMetadataItem>();
    }

    /// <summary>
    /// Gets the items of the container.
    /// </summary>
    public List<FormMetadataItem> Items { get; }
}
