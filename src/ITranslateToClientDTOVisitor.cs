namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Visits the items of a form to translate them into their client shape.
/// </summary>
public interface ITranslateToClientDTOVisitor
{
    /// <summary>
    /// Visits a tab.
    /// </summary>
    void Visit(FormMetadataTab item);

    /// <summary>
    /// Visits a field.
    /// </summary>
    void Visit(FormMetadataField item);

    /// <summary>
    /// Visits a group.
    /// </summary>
    void Visit(FormMetadataGroup item);

    /// <summary>
    /// Visits a section.
    /// </summary>
    void Visit(FormMetadataSection item);
}
