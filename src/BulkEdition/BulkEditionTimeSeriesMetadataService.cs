/*
 * Builds the column metadata and parent type list used for bulk editing of time series. Concrete
 * types derived from TimeSeriesBase<double>, TimeSeriesSource<double> and
 * ComputeMethodBase<double> are walked, and their columns are collected under each type's data
 * contract full name. These keys match the SourceType strings that BulkEditionTimeSeriesMapper
 * writes and resolves. Allowed parent types come from the mass edition configuration's filters.
 */
using Lordetro.Em2s.Application.BuildingBlocks;
using Lordetro.Em2s.Configuration.Services.BulkEdition.Models;
using FendaVia.Em2s.Metadata;
using FendaVia.Em2s.TimeSeries;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace Lordetro.Em2s.Configuration.Services.BulkEdition;

public class BulkEditionTimeSeriesMetadataService
{
    private readonly IModelMetadata _modelMetadata;
    private readonly BulkEditionEntityMetadataService _entityMetadataService;
    private readonly IMassEditionBuilderContext _massEditionBuilderContext;

    public BulkEditionTimeSeriesMetadataService(IModelMetadata modelMetadata, BulkEditionEntityMetadataService entityMetadataService, IMassEditionBuilderContext massEditionBuilderContext)
    {
        _modelMetadata = modelMetadata;
        _entityMetadataService = entityMetadataService;
        _massEditionBuilderContext = massEditionBuilderContext;
    }

    public BulkEditionTimeSeriesMetadataResponse GetMetadata()
    {
        var metadata = new Dictionary<string, IReadOnlyCollection<BulkEditionColumnMetadata>>();

        // Collects columns for every non-abstract type returned by GetAllDerivedTypes of the given
        // root. metadata.Add throws on a duplicate name, so each type name must appear only once
        // across the three roots.
        void ExtractMetadata(Type type)
        {
            var typeMetadata = _modelMetadata.GetTypeMetadata(type) as TypeMetadata;

            foreach (var derivedTypeMetadata in typeMetadata!.GetAllDerivedTypes())
            {
                if (derivedTypeMetadata.IsAbstract)
                {
                    continue;
                }

                var columns = _entityMetadataService.GetColumnsMetadata(derivedTypeMetadata);
                metadata.Add(derivedTypeMetadata.DataContractFullName,
                    columns.Select(p => p.Metadata).ToList());
            }
        }

        ExtractMetadata(typeof(TimeSeriesBase<double>));
        ExtractMetadata(typeof(TimeSeriesSource<double>));
        ExtractMetadata(typeof(ComputeMethodBase<double>));
        var configuration = _massEditionBuilderContext.GetConfiguration();
        
        // The filter key is looked up in lower case. When the configuration has no such filter,
        // the parent type list stays empty.
        var parentTypeFilter = "ParentType".ToLowerInvariant();
        IReadOnlyCollection<string> parentTypes = Array.Empty<string>();
        if (configuration.Filters.TryGetValue(parentTypeFilter, out var filters))
        {
            // Keeps only each filter's TypeName, in the order the configuration enumerates them.
            parentTypes = filters.Select(filter => filter.TypeName).ToList();
        }
        
        return new BulkEditionTimeSeriesMetadataResponse
        {
            ParentTypes = parentTypes,
            MetadataByTypeName = metadata
        };
    }
}
