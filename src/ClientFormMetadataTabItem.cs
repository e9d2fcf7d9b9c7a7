using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Client shape of a form tab and its nested items.
/// </summary>
public record ClientFormMetadataTabItem : ClientFormMetadataItem
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ClientFormMetadataTabItem" /> record.
    /// </summary>
    /// <param name="items">The nested items.</param>
    /// <param name="order">The position among the siblings.</param>
    /// <param name="displayName">The displayed name.</param>
    /// <param name="name">The camel-case name.</param>
    public ClientFormMetadataTabItem(IEnumerable<ClientFormMetadataItem> items, int order, LocalizableString? displayName, string? name)
        : base(order, displayName, name)
    {
        this.Items = (items ?? []).ToList();
    }

    /// <summary>
    /// Gets the nested items.
    /// </summary>
    public IReadOnlyList<ClientFormMetadataItem> Items { get; init; }
}
