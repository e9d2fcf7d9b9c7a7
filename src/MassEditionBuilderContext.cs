/*
 * Collects mass-edit views, column converters and filters and hands them out as one configuration.
 * Factory resolves the model metadata, creates a context and runs every registered
 * IMassEditTableMetadataBuilder's Configure against it in turn, so later builders see the views
 * and converters added earlier. GetConfiguration returns views sorted by name, converters by type
 * name and filters by display name.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s;
using FendaVia.Em2s.Metadata;

namespace Lordetro.Em2s.Configuration.Services;

internal class MassEditionBuilderContext : IMassEditionBuilderContext
{
    /// <summary>
    /// Keyed by the type's data-contract full name, giving one converter per type.
    /// </summary>
    private readonly Dictionary<string, MassEditColumnConverterMetadata> columnConverters = [];
    private readonly IModelMetadata modelMetaData;
    private readonly Collection<MassEditViewMetadata> tableMetadata = [];
    private readonly Collection<MassEditViewColumnFilter> filters = [];

    public MassEditionBuilderContext(IModelMetadata modelMetadata)
    {
        modelMetaData = modelMetadata;
    }

    MassEditConfiguration IMassEditionBuilderContext.GetConfiguration()
    {
        var orderedMetaData = tableMetadata.OrderBy(p => p.Name);
        var orderedColumnConverters = columnConverters.Values.OrderBy(p => p.TypeName);
        var orderedFilters = filters.OrderBy(p => p.DisplayName);
        return new MassEditConfiguration(orderedMetaData, orderedColumnConverters, orderedFilters);
    }

    /// <summary>
    /// Returns an existing view that matches the view type, the data-contract full name and, when
    /// given, the filter and row converter; otherwise it adds a new one. On a match
    /// enableEntityCreation is ignored, and a null filter matches a view with any filter, so
    /// AddView&lt;X&gt;(v, null) after AddView&lt;X&gt;(v, f) returns the f view.
    /// </summary>
    public MassEditViewMetadata<T> AddView<T>(MassEditViewType viewType, MassEditViewFilterType? filterType, bool enableEntityCreation = false, string? rowConverterName = null) where T : IEntityBase
    {
        var type = modelMetaData.GetTypeMetadata(typeof(T));
        var fqn = type.DataContractFullName;
        // Lower-cased for lookup only, and compared with the stored names lower-cased. The new
        // view stores the raw filterType and rowConverterName.
        var filterName = filterType?.ToString().ToLowerInvariant();
        var rowConverter = rowConverterName?.ToLowerInvariant();
        
        var existingView = TryGetMassEditViewMetadata<T>(viewType, fqn, filterName, rowConverter);
        if (existingView != null) return existingView;
            
        var newView = new MassEditViewMetadata<T>(viewType, [], type, filterType, enableEntityCreation, rowConverterName); 
        tableMetadata.Add(newView);

        return newView;
    }
    
    public MassEditColumnConverterMetadata<T> AddObjectColumnConverter<T>() where T : class
    {
        var type = modelMetaData.GetTypeMetadata(typeof(T));
        var fqn = type.DataContractFullName;
        // A second call for the same type returns the first converter, cast back to the requested
        // generic type.
        if (columnConverters.TryGetValue(fqn, out var converter))
            return (converter as MassEditColumnConverterMetadata<T>)!;

        var newConverter = new MassEditColumnConverterMetadata<T>(type);
        columnConverters.Add(fqn, newConverter);

        return newConverter;
    }

    /// <summary>
    /// Filters are not deduplicated, so each call adds an entry; the cast throws when the metadata
    /// is not a TypeMetadata.
    /// </summary>
    public void Addfilter<T>(MassEditViewFilterType type)
    {
        var metadata = (TypeMetadata)modelMetaData.GetTypeMetadata(typeof(T));
        filters.Add(new MassEditViewColumnFilter(type, metadata.DisplayName!, metadata.DataContractFullName));
    }

    [ExcludeFromCodeCoverage]
    internal static IMassEditionBuilderContext Factory(IServiceProvider services)
    {
        var metadataBuilder = new MassEditionBuilderContext(services.GetRequiredService<IModelMetadata>());
        var builders = services.GetServices<IMassEditTableMetadataBuilder>();
        foreach (var builder in builders) builder.Configure(metadataBuilder);
        return metadataBuilder;
    }

    private MassEditViewMetadata<T>? TryGetMassEditViewMetadata<T>(MassEditViewType viewType, string typeName, string? filterTypeName, string? rowConverterName) where T : IEntityBase
    {
        // FirstOrDefault takes the earliest matching view; if that view is not a
        // MassEditViewMetadata<T>, the result is null and AddView adds a new view.
        if (tableMetadata.FirstOrDefault(p => p.ViewType.Equals(viewType) && p.TypeName.Equals(typeName)
                                                                          && (string.IsNullOrEmpty(filterTypeName) || (p.FilterTypeName?.Equals(filterTypeName) ?? false))
                                                                          && (string.IsNullOrEmpty(rowConverterName) || (p.RowConverterName?.ToLowerInvariant().Equals(rowConverterName) ?? false))) is MassEditViewMetadata<T> item) return item;

        return null;
    }
}
