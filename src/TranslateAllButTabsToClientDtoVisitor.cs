/*
 * Visitor that turns form metadata into client DTOs, keeping fields, groups and sections but
 * dropping tabs. Groups and sections are translated by a fresh nested visitor. That visitor's
 * collected items become the children of the client group or section, so the nesting is preserved.
 * Callers read the result from ClientsItems after the items accept the visitor.
 */
using FendaVia.Em2s;
using Lordetro.Em2s.Configuration.Common;

namespace Lordetro.Em2s.Configuration.Services;

internal class TranslateAllButTabsToClientDtoVisitor : ITranslateToClientDTOVisitor
{
    public TranslateAllButTabsToClientDtoVisitor()
    {
        ClientsItems = new List<ClientFormMetadataItem>();
    }

    public List<ClientFormMetadataItem> ClientsItems { get; }

    /// <summary>
    /// A tab and everything inside it produce nothing.
    /// </summary>
    void ITranslateToClientDTOVisitor.Visit(FormMetadataTab item)
    {
    }

    void ITranslateToClientDTOVisitor.Visit(FormMetadataField item)
    {
        // When there is no display name, the raw name is used. The key is the camel-cased name, or
        // null when Name is null.
        ClientsItems.Add(new ClientFormMetadataField(item.Order, item.DisplayName ?? LocalizableString.FromString(item.Name), item.Name?.ToCamelCase())
        {
            IsHidden = !item.IsVisible,
            IsReadonly = item.IsReadonly,
            IsReadonlyObject = item.IsObjectReadonly,
            IsReadonlyCollection = item.IsCollectionReadonly,
            ShowInAdvancedSection = item.ShowInAdvancedSection,
            DisplayFormat = item.DisplayFormat,
            IsRequired = item.IsRequired,
            FieldClrTypeFullName = item.ClrTypeFullName,
            IsDropdownList = item.IsDropdownList,
            Color = item.Color,
            WrapHeaderText = item.WrapHeaderText
        });
    }

    void ITranslateToClientDTOVisitor.Visit(FormMetadataGroup item)
    {
        // A null group is skipped without adding anything.
        if (item == null)
        {
            return;
        }

        // A separate visitor keeps the children out of this level's list so they can be nested
        // under the group.
        TranslateAllButTabsToClientDtoVisitor allFields = new TranslateAllButTabsToClientDtoVisitor();
        item.Items.ForEach(i => i.Accept(allFields));

        ClientsItems.Add(new ClientFormMetadataGroup(allFields.ClientsItems, item.Order, item.DisplayName ?? LocalizableString.FromString(item.Name), item.Name?.ToCamelCase(), item.IsCollapsed));
    }

    void ITranslateToClientDTOVisitor.Visit(FormMetadataSection item)
    {
        if (item == null)
        {
            return;
        }

        TranslateAllButTabsToClientDtoVisitor allFields = new TranslateAllButTabsToClientDtoVisitor();
        item.Items.ForEach(i => i.Accept(allFields));

        ClientsItems.Add(new ClientFormMetadataSection(allFields.ClientsItems, item.Order, item.DisplayName ?? LocalizableString.FromString(item.Name), item.Name?.ToCamelCase(), item.IsCollapsed));
    }
}
