using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// A group of fields of a form, which the client can collapse.
/// </summary>
public class FormMetadataGroup : FormMetadataContainer
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FormMetadataGroup" /> class.
    /// </summary>
    /// <param name="name">The group name.</param>
    /// <param name="displayName">The displayed name.</param>
    public FormMetadataGroup(string name, LocalizableString? displayName = null)
        : base(name, displayName)
    {
    }

    /// <summary>
    /// Gets or sets a value indicating whether the group starts collapsed.
    /// </summary>
    public bool IsCollapsed { get; set; }

    /// <inheritdoc />
    public override void Accept(ITranslateToClientDTOVisitor visitor)
    {
        ArgumentNullException.ThrowIfNull(visitor);
        visitor.Visit(this);
    }
}
