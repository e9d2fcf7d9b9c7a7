/*
 * Visitor that emits only top-level tabs and ignores any field, group or section it meets
 * directly. Each tab's contents are translated in full by a TranslateAllToClientDTOVisitor, so
 * everything inside a tab still appears nested beneath it.
 */
using FendaVia.Em2s;
using Lordetro.Em2s.Configuration.Common;

namespace Lordetro.Em2s.Configuration.Services;

internal class TranslateTabsOnlyToClientDTOVisitor : ITranslateToClientDTOVisitor
{
    public TranslateTabsOnlyToClientDTOVisitor()
    {
        ClientsItems = new List<ClientFormMetadataItem>();
    }

    public List<ClientFormMetadataItem> ClientsItems { get; }

    void ITranslateToClientDTOVisitor.Visit(FormMetadataTab item)
    {
        TranslateAllToClientDTOVisitor allFields = new TranslateAllToClientDTOVisitor();
        item.Items.ForEach(i => i.Accept(allFields));

        ClientsItems.Add(new ClientFormMetadataTabItem(allFields.ClientsItems, item.Order, item.DisplayName ?? LocalizableString.FromString(item.Name), item.Name?.ToCamelCase()));
    }

    /// <summary>
    /// These are ignored only at this level. Inside a tab they are handled by the full visitor.
    /// </summary>
    void ITranslateToClientDTOVisitor.Visit(FormMetadataField item)
    {
    }

    void ITranslateToClientDTOVisitor.Visit(FormMetadataGroup item)
    {
    }

    void ITranslateToClientDTOVisitor.Visit(FormMetadataSection item)
    {
    }
}
