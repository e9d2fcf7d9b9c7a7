using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// A tab of a form.
/// </summary>
public class FormMetadataTab : FormMetadataContainer
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FormMetadataTab" /> class.
    /// </summary>
    /// <param name="name">The tab name.</param>
    /// <param name="displayName">The displayed name.</param>
    public FormMetadataTab(string name, LocalizableString? displayName = null)
        : base(name, displayName)
    {
    }

    /// <inheritdoc />
    public override void Accept(ITranslateToClientDTOVisitor visitor)
    {
        ArgumentNullException.ThrowIfNull(visitor);
        visitor.Visit(this);
    }
}
