using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Client shape of a form group and its nested items.
/// </summary>
public record ClientFormMetadataGroup : ClientFormMetadataItem
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ClientFormMetadataGroup" /> record.
    /// </summary>
    /// <param name="items">The nested items.</param>
    /// <param name="order">The position among the siblings.</param>
    /// <param name="displayName">The displayed name.</param>
    /// <param name="name">The camel-case name.</param>
    /// <param name="isCollapsed">Whether the group starts collapsed.</param>
    public ClientFormMetadataGroup(IEnumerable<ClientFormMetadataItem> items, int order, LocalizableString? displayName, string? name, bool isCollapsed)
        : base(order, displayName, name)
    {
        this.Items = (items ?? []).ToList();
        this.IsCollapsed = isCollapsed;
    }

    /// <summary>
    /// Gets the nested items.
    /// </summary>
    public IReadOnlyList<ClientFormMetadataItem> Items { get; init; }

    /// <summary>
    /// Gets a value indicating whether the group starts collapsed.
    /// </summary>
    public bool IsCollapsed { get; init; }
}
