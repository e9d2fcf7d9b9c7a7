using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// A section of a form, which the client can collapse.
/// </summary>
public class FormMetadataSection : FormMetadataContainer
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FormMetadataSection" /> class.
    /// </summary>
    /// <param name="name">The section name.</param>
    /// <param name="displayName">The displayed name.</param>
    public FormMetadataSection(string name, LocalizableString? displayName = null)
        : base(name, displayName)
    {
    }

    /// <summary>
    /// Gets or sets a value indicating whether the section starts collapsed.
    /// </summary>
    public bool IsCollapsed { get; set; }

    /// <inheritdoc />
    public override void Accept(ITranslateToClientDTOVisitor visitor)
    {
        ArgumentNullException.ThrowIfNull(visitor);
        visitor.Visit(this);
    }
}
