using System.Text.Json.Serialization;
using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Client shape of one form item; equal items compare equal, so duplicates can be removed.
/// </summary>
[JsonPolymorphic]
[JsonDerivedType(typeof(ClientFormMetadataField), "field")]
[JsonDerivedType(typeof(ClientFormMetadataGroup), "group")]
[JsonDerivedType(typeof(ClientFormMetadataSection), "section")]
[JsonDerivedType(typeof(ClientFormMetadataTabItem), "tab")]
public abstract record ClientFormMetadataItem
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ClientFormMetadataItem" /> record.
    /// </summary>
    /// <param name="order">The position among the siblings.</param>
    /// <param name="displayName">The displayed name.</param>
    /// <param name="name">The camel-case name.</param>
    protected ClientFormMetadataItem(int order, LocalizableString? displayName, string? name)
    {
        this.Order = order;
        this.DisplayName = displayName;
        this.Name = name;
    }

    /// <summary>
    /// Gets the position among the siblings.
    /// </summary>
    public int Order { get; init; }

    /// <summary>
    /// Gets the displayed name.
    /// </summary>
    public LocalizableString? DisplayName { get; init; }

    /// <summary>
    /// Gets the camel-case name (the member name for a field).
    /// </summary>
    public string? Name { get; init; }
}
