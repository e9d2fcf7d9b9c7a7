using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Client shape of a form field.
/// </summary>
public record ClientFormMetadataField : ClientFormMetadataItem
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ClientFormMetadataField" /> record.
    /// </summary>
    /// <param name="order">The position among the siblings.</param>
    /// <param name="displayName">The displayed name.</param>
    /// <param name="name">The camel-case member name.</param>
    public ClientFormMetadataField(int order, LocalizableString? displayName, string? name)
        : base(order, displayName, name)
    {
    }

    /// <summary>
    /// Gets or sets a value indicating whether the field is hidden.
    /// </summary>
    public bool IsHidden { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the value cannot be edited.
    /// </summary>
    public bool IsReadonly { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the object held by the field cannot be edited.
    /// </summary>
    public bool IsReadonlyObject { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the collection held by the field cannot change.
    /// </summary>
    public bool IsReadonlyCollection { get; set; }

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
    /// Gets or sets the full CLR name of the member type.
    /// </summary>
    public string? FieldClrTypeFullName { get; set; }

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
}
