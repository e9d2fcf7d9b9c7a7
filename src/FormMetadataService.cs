using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s;
using FendaVia.Em2s.Metadata;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Holds one form definition per type; all access goes through a single lock because builders and
/// exporters can run at the same time.
/// </summary>
internal class FormMetadataService : IFormMetadataService
{
    private readonly IModelMetadata modelMetaData;
    private readonly object @lock = new();
    private readonly Dictionary<Type, FormMetadata> formMetadataList;

    public FormMetadataService(IModelMetadata modelMetadata)
    {
        formMetadataList = new Dictionary<Type, FormMetadata>();
        modelMetaData = modelMetadata;
    }

    Collection<FormMetadata> IFormMetadataService.FormMetadataList
    {
        get
        {
            lock (@lock)
            {
                // Returns a copy so callers can enumerate it without holding the lock.
                return new Collection<FormMetadata>(formMetadataList.Values.ToArray());
            }
        }
    }

    List<ClientFormMetadata> IFormMetadataService.ExportMetadata()
    {
        lock (@lock)
        {
            return FormMetadataExtensions.ToClient(formMetadataList.Values, modelMetaData);
        }
    }

    ReadOnlyCollection<string> IFormMetadataService.ExportDropDownListTypes()
    {
        lock (@lock)
        {
            // Types without model metadata are dropped silently here, whereas ToClient throws for
            // them.
            return new ReadOnlyCollection<string>(formMetadataList.Values
                .Where(t => t.IsDropDownList)
                .Select(t => modelMetaData.GetTypeMetadata(t.Type))
                .Where(t => t is not null)
                .Select(t => t!.DataContractFullName)
                .Distinct()
                .ToList());
        }
    }

    bool IFormMetadataService.TryGetFormMetadata(Type entityType, out ClientFormMetadata? metadata)
    {
        lock (@lock)
        {
            // Absence returns false with null metadata; an unregistered model type still throws
            // from ToClient.
            metadata = formMetadataList.TryGetValue(entityType, out var value)
                ? FormMetadataExtensions.ToClient(value, modelMetaData)
                : null;
            return metadata != null;
        }
    }

    List<ClientFormMetadataField> IFormMetadataService.ExportRequiredMetadata()
    {
        lock (@lock)
        {
            return FormMetadataExtensions.ExportRequiredMetadata(formMetadataList.Values);
        }
    }

    /// <summary>
    ///     Returns BaseFormMetadataBuilder instance for specified type, add a new
    ///     <see cref="FormMetadata" /> instance if it's not found
    ///     in the dictionary of <see cref="FormMetadata" />.
    /// </summary>
    /// <param name="type">The type of form metadata.</param>
    /// <param name="allFieldsBehavior">The behavior for fields that are not declared in metadata.</param>
    /// <returns>form metadata builder</returns>
    public BaseFormMetadataBuilder ForType(Type type, AllFieldsBehavior allFieldsBehavior)
    {
        return new BaseFormMetadataBuilder(GetFormMetadata(type, allFieldsBehavior), modelMetaData);
    }

    /// <summary>
    ///     Returns BaseFormMetadataBuilder instance for specified type, add a new
    ///     <see cref="FormMetadata" /> instance if it's not found
    ///     in the dictionary of <see cref="FormMetadata" />.
    /// </summary>
    /// <typeparam name="T">The form metadata type</typeparam>
    /// <param name="allFieldsBehavior">The behavior for fields that are not declared in metadata.</param>
    /// <returns>form metadata builder</returns>
    public FormMetadataBuilder<T> ForType<T>(AllFieldsBehavior allFieldsBehavior) where T : class
    {
        return new FormMetadataBuilder<T>(GetFormMetadata(typeof(T), allFieldsBehavior), modelMetaData);
    }

    /// <summary>
    /// Builds the service and lets every registered builder configure it before it is handed out.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal static IFormMetadataService Factory(IServiceProvider services)
    {
        var service = new FormMetadataService(services.GetRequiredService<IModelMetadata>());
        foreach (var builder in services.GetRequiredService<IEnumerable<IFormMetadataBuilder>>())
            builder.Configure(service);

        return service;
    }

    private FormMetadata GetFormMetadata(Type type, AllFieldsBehavior allFieldsBehavior)
    {
        FormMetadata formMetadata;
        lock (@lock)
        {
            // An existing entry is returned as is, so the allFieldsBehavior passed on later calls
            // is ignored.
            if (formMetadataList.TryGetValue(type, out var value))
            {
                return value;
            }

            // The first request for a type fixes its AllFieldsBehavior.
            formMetadataList[type] = formMetadata = new FormMetadata(type) { AllFieldsBehavior = allFieldsBehavior };
        }

        return formMetadata;
    }
}
