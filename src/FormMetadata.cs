using FendaVia.Em2s.Metadata;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// The edition form of one type: its items (fields, groups, sections, tabs) and display options.
/// </summary>
public class FormMetadata
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FormMetadata" /> class.
    /// </summary>
    /// <param name="type">The type the form edits.</param>
    public FormMetadata(Type type)
    {
        this.Type = type ?? throw new ArgumentNullException(nameof(type));
        this.Items = new List<FormMetadataItem>();
    }

    /// <summary>
    /// Gets the type the form edits.
    /// </summary>
    public Type Type { get; }

    /// <summary>
    /// Gets the top-level items of the form.
    /// </summary>
    public List<FormMetadataItem> Items { get; }

    /// <summary>
    /// Gets or sets how the members that the form does not declare are shown.
    /// </summary>
    public AllFieldsBehavior AllFieldsBehavior { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether entities of this type are picked from a drop-down list.
    /// </summary>
    public bool IsDropDownList { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the first column stays fixed in table mode.
    /// </summary>
    public bool FixFirstColumn { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether rows can be moved in table mode.
    /// </summary>
    public bool CanMoveRow { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether arrays are edited as tables.
    /// </summary>
    public bool UseTableModeInArray { get; set; }
}
