using FendaVia.Em2s.Metadata;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Client shape of the edition form of one type.
/// </summary>
public class ClientFormMetadata
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ClientFormMetadata" /> class.
    /// </summary>
    /// <param name="items">The fields, groups and sections outside tabs.</param>
    /// <param name="tabs">The tabs with their content.</param>
    /// <param name="typeName">The data contract full name of the edited type.</param>
    /// <param name="fixFirstColumn">Whether the first column stays fixed in table mode.</param>
    /// <param name="canMoveRow">Whether rows can be moved in table mode.</param>
    public ClientFormMetadata(IEnumerable<ClientFormMetadataItem> items, IEnumerable<ClientFormMetadataItem> tabs, string typeName, bool fixFirstColumn, bool canMoveRow)
    {
        this.Items = (items ?? []).ToList();
        this.Tabs = (tabs ?? []).ToList();
        this.TypeName = typeName;
        this.FixFirstColumn = fixFirstColumn;
        this.CanMoveRow = canMoveRow;
    }

    /// <summary>
    /// Gets the fields, groups and sections outside tabs.
    /// </summary>
    public IReadOnlyList<ClientFormMetadataItem> Items { get; }

    /// <summary>
    /// Gets the tabs with their content.
    /// </summary>
    public IReadOnlyList<ClientFormMetadataItem> Tabs { get; }

    /// <summary>
    /// Gets the data contract full name of the edited type.
    /// </summary>
    public string TypeName { get; }

    /// <summary>
    /// Gets a value indicating whether the first column stays fixed in table mode.
    /// </summary>
    public bool FixFirstColumn { get; }

    /// <summary>
    /// Gets a value indicating whether rows can be moved in table mode.
    /// </summary>
    public bool CanMoveRow { get; }

    /// <summary>
    /// Gets or sets a value indicating whether arrays are edited as tables.
    /// </summary>
    public bool UseTableModeInArray { get; set; }

    /// <summary>
    /// Gets or sets how the members that the form does not declare are shown.
    /// </summary>
    public AllFieldsBehavior AllFieldsBehavior { get; set; }
}
