/*
 * Turns form metadata into client DTOs and gathers the required fields of the forms. For each
 * form, ToClient walks the form's items twice, once for tabs and once for groups and fields. It
 * then looks up the form's type in the model metadata to get the data contract name. The list
 * overloads return an empty list when the input is null or empty instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaVia.Em2s;
using FendaVia.Em2s.Metadata;
using Lordetro.Em2s.Configuration.Context;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
///     Extensions fir <see cref="IFormMetadataService" />.
/// </summary>
public static class FormMetadataExtensions
{
    /// <summary>
    ///     Shows the attached properties.
    /// </summary>
    /// <typeparam name="TEntity">The type of the entity.</typeparam>
    /// <param name="builder">The builder.</param>
    /// <returns></returns>
    public static FormMetadataBuilder<TEntity> ShowAttachedProperties<TEntity>(this FormMetadataBuilder<TEntity> builder)
        where TEntity : EntityBase
    {
        ArgumentValidation.IsNotNull(builder, nameof(builder));

        return builder.Show(p => p.AttachedProperties!).OrderByIndexTypeUISummary();
    }

    internal static List<ClientFormMetadata> ToClient(this IEnumerable<FormMetadata>? formMetadataList,
        IModelMetadata modelMetadata)
    {
        // The empty list is a new instance each call, so callers never get null and may add to the
        // result.
        return formMetadataList is not null && formMetadataList.Any()
            ? formMetadataList.Select(f => ToClient(f, modelMetadata)).ToList()
            : new List<ClientFormMetadata>();
    }

    internal static List<ClientFormMetadataField> ExportRequiredMetadata(this IEnumerable<FormMetadata>? formMetadataList)
    {
        return formMetadataList is not null && formMetadataList.Any()
            ? formMetadataList.SelectMany(f => f.ExportRequiredMetadata()).ToList()
            : new List<ClientFormMetadataField>();
    }

    internal static ClientFormMetadata ToClient(this FormMetadata formMetadata, IModelMetadata modelMetadata)
    {
        ValidationHelper.IsNotNull(formMetadata, nameof(formMetadata));

        // Tabs and the other items are collected in separate passes because ClientFormMetadata
        // takes them as two separate lists.
        var tabs = new TranslateTabsOnlyToClientDTOVisitor();
        formMetadata.Items.ForEach(i => i.Accept(tabs));

        var groupsAndFields = new TranslateAllButTabsToClientDtoVisitor();
        formMetadata.Items.ForEach(i => i.Accept(groupsAndFields));

        // A form whose type is not registered fails the whole conversion here rather than
        // producing a client form without a data contract name.
        var typeMetadata = modelMetadata.GetTypeMetadata(formMetadata.Type)
                           ?? throw new InvalidOperationException(
                               $"Form metadata type '{formMetadata.Type} is not registered.");

        return new ClientFormMetadata(groupsAndFields.ClientsItems, tabs.ClientsItems, typeMetadata.DataContractFullName,
            formMetadata.FixFirstColumn, formMetadata.CanMoveRow)
        {
            UseTableModeInArray = formMetadata.UseTableModeInArray,
            AllFieldsBehavior = formMetadata.AllFieldsBehavior
        };
    }

    private static IEnumerable<ClientFormMetadataField> ExportRequiredMetadata(this FormMetadata formMetadata)
    {
        ValidationHelper.IsNotNull(formMetadata, nameof(formMetadata));

        var requiredVisitor = new TranslateFormMetadataFieldRequiredToClientVisitor();
        formMetadata.Items.ForEach(i => i.Accept(requiredVisitor));

        // Duplicates are removed only within one form, so the list overload can still return a
        // field once per form that requires it.
        return requiredVisitor.ClientsItems.Distinct().Cast<ClientFormMetadataField>().ToList();
    }
}
