/*
 * Visitor that turns a whole form metadata tree, tabs included, into client DTOs. Each container
 * (tab, group or section) is translated by a new nested visitor whose list becomes that
 * container's children, so the client tree mirrors the source nesting. Fields become leaf DTOs
 * that copy visibility, read-only, formatting and type flags.
 */
using FendaVia.Em2s;
using Lordetro.Em2s.Configuration.Common;

namespace Lordetro.Em2s.Configuration.Services;

internal class TranslateAllToClientDTOVisitor : ITranslateToClientDTOVisitor
{
    public TranslateAllToClientDTOVisitor()
    {
        ClientsItems = new List<ClientFormMetadataItem>();
    }

    public List<ClientFormMetadataItem> ClientsItems { get; }

    void ITranslateToClientDTOVisitor.Visit(FormMetadataTab item)
    {
        // Children go to a fresh visitor so they nest under this tab instead of appearing beside
        // it.
        TranslateAllToClientDTOVisitor allFields = new TranslateAllToClientDTOVisitor();
        item.Items.ForEach(i => i.Accept(allFields));

        // When DisplayName is null, a localizable string built from Name is used instead.
        ClientsItems.Add(new ClientFormMetadataTabItem(allFields.ClientsItems, item.Order, item.DisplayName ?? LocalizableString.FromString(item.Name), item.Name?.ToCamelCase()));
    }

    /// <summary>
    /// IsHidden is the inverse of IsVisible, and the other flags are copied unchanged.
    /// </summary>
    void ITranslateToClientDTOVisitor.Visit(FormMetadataField item)
    {
        // Name is dereferenced directly, so a field with a null Name throws here.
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
            IsDropdownList = item.IsDropdownList,
            Color = item.Color,
            WrapHeaderText = item.WrapHeaderText
        });
    }

    void ITranslateToClientDTOVisitor.Visit(FormMetadataGroup item)
    {
        // Group children are collected separately and wrapped together with the group's collapsed
        // state.
        TranslateAllToClientDTOVisitor allFields = new TranslateAllToClientDTOVisitor();
        item.Items.ForEach(i => i.Accept(allFields));

        ClientsItems.Add(new ClientFormMetadataGroup(allFields.ClientsItems, item.Order, item.DisplayName ?? LocalizableString.FromString(item.Name), item.Name?.ToCamelCase(), item.IsCollapsed));
    }

    void ITranslateToClientDTOVisitor.Visit(FormMetadataSection item)
    {
        // Sections follow the same pattern as groups and keep IsCollapsed.
        TranslateAllToClientDTOVisitor allFields = new TranslateAllToClientDTOVisitor();
        item.Items.ForEach(i => i.Accept(allFields));

        ClientsItems.Add(new ClientFormMetadataSection(allFields.ClientsItems, item.Order, item.DisplayName ?? LocalizableString.FromString(item.Name), item.Name?.ToCamelCase(), item.IsCollapsed));
    }
}
