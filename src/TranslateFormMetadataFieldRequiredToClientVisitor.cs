/*
 * Visitor that flattens a form metadata tree into one list holding only the required fields. Tabs,
 * groups and sections add no item of their own. Instead they pass this same visitor to their
 * children, so required fields at any depth end up in one ClientsItems list, in traversal order.
 */
using FendaVia.Em2s;
using Lordetro.Em2s.Configuration.Common;

namespace Lordetro.Em2s.Configuration.Services;

internal class TranslateFormMetadataFieldRequiredToClientVisitor : ITranslateToClientDTOVisitor
{
    public TranslateFormMetadataFieldRequiredToClientVisitor()
    {
        ClientsItems = new List<ClientFormMetadataItem>();
    }

    public List<ClientFormMetadataItem> ClientsItems { get; }

    void ITranslateToClientDTOVisitor.Visit(FormMetadataTab item)
    {
        // Passing this instance rather than a new one is what flattens the nesting.
        item.Items.ForEach(i => i.Accept(this));
    }

    void ITranslateToClientDTOVisitor.Visit(FormMetadataField item)
    {
        if (item.IsRequired)
        {
            // IsRequired is always true here, since only required fields reach this point.
            ClientsItems.Add(new ClientFormMetadataField(item.Order, item.DisplayName ?? LocalizableString.FromString(item.Name), item.Name.ToCamelCase())
            {
                IsHidden = !item.IsVisible,
                IsReadonly = item.IsReadonly,
                IsReadonlyObject = item.IsObjectReadonly,
                IsReadonlyCollection = item.IsCollectionReadonly,
                ShowInAdvancedSection = item.ShowInAdvancedSection,
                DisplayFormat = item.DisplayFormat,
                IsRequired = item.IsRequired,
                FieldClrTypeFullName = item.ClrTypeFullName,
                Color = item.Color,
                WrapHeaderText = item.WrapHeaderText
            });
        }
    }

    void ITranslateToClientDTOVisitor.Visit(FormMetadataGroup item)
    {
        item.Items.ForEach(i => i.Accept(this));
    }

    void ITranslateToClientDTOVisitor.Visit(FormMetadataSection item)
    {
        item.Items.ForEach(i => i.Accept(this));
    }
}
