using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// One member of the edited type shown in a form, with its display options.
/// </summary>
public class FormMetadataField : FormMetadataItem
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FormMetadataField" /> class.
    /// </summary>
    /// <param name="name">The member name.</param>
    /// <param name="clrTypeFullName">The full CLR name of the member type.</param>
    /// <param name="displayName">The displayed name.</param>
    public FormMetadataField(string name, string? clrTypeFullName, LocalizableString? displayName = null)
        : base(name, displayName)
    {
        this.ClrTypeFullName = clrTypeFullName;
        this.IsVisible = true;
    }

    /// <summary>
    /// Gets the full CLR name of the member type.
    /// </summary>
    public string? ClrTypeFullName { get; }

    /// <summary>
    /// Gets or sets a value indicating whether the field is shown.
    /// </summary>
    public bool IsVisible { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the value cannot be edited.
    /// </summary>
    public bool IsReadonly { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the object held by the field cannot be edited.
    /// </summary>
    public bool IsObjectReadonly { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether items cannot be added to or removed from the collection held by the field.
    /// </summary>
    public bool IsCollectionReadonly { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the field is shown in the advanced section.
    /// </summary>
    public bool ShowInAdvancedSection { get; set; }

    /// <summary>
    /// Gets or sets the display format of the value.
    /// </summary>
    public string? DisplayFormat { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether a value is required.
    /// </summary>
    public bool IsRequired { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the value is picked from a drop-down list.
    /// </summary>
    public bool IsDropdownList { get; set; }

    /// <summary>
    /// Gets or sets the color of the field.
    /// </summary>
    public string? Color { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether a long header text wraps.
    /// </summary>
    public bool WrapHeaderText { get; set; }

    /// <inheritdoc />
    public override void Accept(ITranslateToClientDTOVisitor visitor)
    {
        ArgumentNullException.ThrowIfNull(visitor);
        visitor.Visit(this);
    }
}
