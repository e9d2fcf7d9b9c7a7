using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// One item of a form; visitors translate it into its client shape.
/// </summary>
public abstract class FormMetadataItem
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FormMetadataItem" /> class.
    /// </summary>
    /// <param name="name">The item name.</param>
    /// <param name="displayName">The displayed name, or null to show the name.</param>
    protected FormMetadataItem(string name, LocalizableString? displayName)
    {
        this.Name = name;
        this.DisplayName = displayName;
    }

    /// <summary>
    /// Gets the item name (the member name for a field).
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Gets or sets the displayed name; null shows the name.
    /// </summary>
    public LocalizableString? DisplayName { get; set; }

    /// <summary>
    /// Gets or sets the position of the item among its siblings.
    /// </summary>
    public int Order { get; set; }

    /// <summary>
    /// Lets the visitor translate this item.
    /// </summary>
    /// <param name="visitor">The visitor.</param>
    public abstract void Accept(ITranslateToClientDTOVisitor visitor);
}
